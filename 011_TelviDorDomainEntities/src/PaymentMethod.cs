/*
 * A payment method bound to an account, with flags for POS display, fiscal handling and soft
 * delete; four get-only properties classify it by comparing GuidId.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Linq;

namespace TelviDor.Domain.Entities
{
    public class PaymentMethod : BaseEntity, INeedSync
    {
        public string Title { get; set; }
        public string TitleInCheque { get; set; }
        public PaymentType Type { get; set; }

        public int AccountId { get; set; }

        public Account Account { get; set; }
        public string GuidId { get; set; }
        /// <summary>
        /// Computed on each read, not settable: true when GuidId is among the entries of
        /// EntityConstants.PaymentMethods.
        /// </summary>
        public bool IsMain { get => EntityConstants.PaymentMethods.Contains(GuidId); }
        /// <summary>
        /// Exact, case-sensitive string match against one fixed GUID text, so the same GUID written
        /// in lowercase or with braces gives false; the next two properties work the same way.
        /// </summary>
        public bool IsCashMain { get => GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37"; }
        public bool IsCardMain { get => GuidId == "3C9889C8-1A85-4172-B3BA-0B0C91F05411"; }
        public bool IsCorporateCard { get => GuidId == "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC"; }
        /// <summary>
        /// Starts true on every new instance, so it is false only when set so.
        /// </summary>
        public bool IsAvailableOnPos { get; set; } = true; //! Отображается ли данный ПлатежныйМетод в генераторе чека для ПОС
        public bool IsDeleted { get; set; }

        public bool IsFiscal { get; set; }

        /// <summary>
        /// If is fiscalized internally will send a cheque to fiscal
        /// </summary>
        public bool IsFiscalizedExternally { get; set; }

        public bool NeedSync { get; set; }
    }
}
