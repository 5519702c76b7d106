/*
 * Describes payment methods in two shapes: GetPaymentMethodDto without account fields, and
 * PaymentMethodDto with account, main, corporate-card and fiscal flags. PaymentMethodDto derives
 * two further flags from the stored ones on every read and supports a shallow copy through Clone.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    ///     Модель дял получения способа оплаты (без аккаунта)
    /// </summary>
    public class GetPaymentMethodDto
    {
        /// <summary>
        /// Sets all six properties from the arguments without checking any value.
        /// </summary>
        public GetPaymentMethodDto(int id,
            string titleInCheque,
            string title,
            string guidId,
            PaymentType paymentType,
            bool isAvailableOnPos)
        {
            Id = id;
            TitleInCheque = titleInCheque;
            Title = title;
            GuidId = guidId;
            PaymentType = paymentType;
            IsAvailableOnPos = isAvailableOnPos;
        }

        public int Id { get; set; }
        public bool IsAvailableOnPos { get; set; }
        public string TitleInCheque { get; set; }
        public string Title { get; set; }
        public string GuidId { get; set; }
        public PaymentType PaymentType { get; set; }
    }

    public class PaymentMethodDto : ICloneable
    {
        /// <summary>
        /// Leaves every property at its default: zero ids, null strings, false flags and the
        /// default PaymentType.
        /// </summary>
        public PaymentMethodDto()
        {
        }

        /// <summary>
        /// The four trailing bools are positional. The last two arguments, isFiskal and
        /// isFiskalizedExternally, set IsFiscal and IsFiscalizedExternally, so swapping any two
        /// bool arguments still compiles.
        /// </summary>
        public PaymentMethodDto(int id,
            string titleInCheque,
            string title,
            string guidId,
            PaymentType paymentType,
            int accountId,
            string accountTitle,
            bool isMain,
            bool isAvailableOnPos,
            bool isCoorporateCard,
            bool isFiskal,
            bool isFiskalizedExternally)
        {
            Id = id;
            TitleInCheque = titleInCheque;
            Title = title;
            GuidId = guidId;
            PaymentType = paymentType;
            AccountId = accountId;
            AccountTitle = accountTitle;
            IsMain = isMain;
            IsAvailableOnPos = isAvailableOnPos;
            IsCoorporateCard = isCoorporateCard;
            IsFiscalizedExternally = isFiskalizedExternally;
            IsFiscal = isFiskal;
        }

        public int Id { get; set; }
        public string TitleInCheque { get; set; }
        public string Title { get; set; }
        public string GuidId { get; set; }
        public PaymentType PaymentType { get; set; }
        public int AccountId { get; set; }
        public string AccountTitle { get; set; }
        public bool IsMain { get; set; }
        public bool IsCoorporateCard { get; set; }
        public bool IsAvailableOnPos { get; set; }
        public bool IsFiscal { get; set; }
        public bool IsFiscalizedExternally { get; set; }
        /// <summary>
        /// True only for a main method of cash type; a cash method that is not main gives false.
        /// </summary>
        public bool IsMainCash => IsMain && PaymentType == PaymentType.Cash;
        /// <summary>
        /// Corporate cards are left out: IsMain true, PaymentType Card and IsCoorporateCard true
        /// give false. IsMainCash does not look at IsCoorporateCard.
        /// </summary>
        public bool IsMainCard => IsMain && PaymentType == PaymentType.Card && !IsCoorporateCard;

        /// <summary>
        /// MemberwiseClone copies every property value. All of them are strings, ints, bools or the
        /// enum, so the copy shares nothing mutable with the original. Callers must cast the object
        /// result back to PaymentMethodDto.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
