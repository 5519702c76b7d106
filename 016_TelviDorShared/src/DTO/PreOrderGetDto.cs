/*
 * Read model of a pre-order: reservation and creation times, order type, table and hall, customer
 * contact, discount, delivery and service figures, plus collections of pre-payments and items. The
 * item DTO embeds product and modifier DTOs and a ModifierHash. The pre-payment DTO has a full
 * constructor and a parameterless one, and derives IsCorporate from its GuidId. No totals are
 * computed here; every amount is stored exactly as supplied.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Total, discounts, delivery price and service percentage are independent fields; the class
    /// does not recompute Total from the items or enforce any relation between them.
    /// </summary>
    public class PreOrderGetDto
    {
        public int Id { get; set; }

        public DateTime ReservedAt { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        public decimal Total { get; set; }

        public OrderType OrderType { get; set; }

        /// <summary>
        /// Nullable, so a pre-order without a table carries null here.
        /// </summary>
        public int? TableModelId { get; set; }

        public string TableTitle { get; set; }

        public HallDisplayDto Hall { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string CustomerAddress { get; set; }

        /// <summary>
        /// Percent, amount and total discount are held side by side; this class keeps no link
        /// between them.
        /// </summary>
        public decimal DiscountPercent { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal DeliveryPrice { get; set; }

        public decimal ServicePercentage { get; set; }

        public bool DeliveryPriceIncluded { get; set; }

        /// <summary>
        /// Both collections stay null unless assigned.
        /// </summary>
        public ICollection<PreOrderPrePaymentGetDto> PrePayments { get; set; }

        public ICollection<PreOrderItemGetDto> PreOrderItems { get; set; }

    }

    public class PreOrderPrePaymentGetDto
    {
        /// <summary>
        /// Sets every property from its matching argument, including the GuidId that IsCorporate
        /// compares.
        /// </summary>
        public PreOrderPrePaymentGetDto(
            int id,
            decimal amount,
            int paymentMethodId,
            string paymentMethodTitle,
            DateTime createdAt,
            int preOrderId,
            PaymentType paymentType,
            string guidId)
        {
            Id = id;
            Amount = amount;
            PaymentMethodId = paymentMethodId;
            PaymentMethodTitle = paymentMethodTitle;
            CreatedAt = createdAt;
            PreOrderId = preOrderId;
            PaymentType = paymentType;
            GuidId = guidId;
        }
        /// <summary>
        /// Leaves strings null and numbers zero, which makes IsCorporate false until GuidId is set.
        /// </summary>
        public PreOrderPrePaymentGetDto()
        {

        }

        public int Id { get; set; }

        public decimal Amount { get; set; }

        public int PaymentMethodId { get; set; }

        public string PaymentMethodTitle { get; set; }

        public DateTime CreatedAt { get; set; }

        public int PreOrderId { get; set; }

        public PaymentType PaymentType { get; set; }

        public string GuidId { get; set; }

        /// <summary>
        /// Uses string equality against a fixed literal, so the match is ordinal and
        /// case-sensitive; a null GuidId or the same value in another letter case gives false.
        /// </summary>
        public bool IsCorporate => "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC" == GuidId;
    }

    public class PreOrderItemGetDto
    {
        public int Id { get; set; }

        public ProductItemDto Product { get; set; }

        public int ProductId { get; set; }

        public decimal Price { get; set; }

        public decimal Count { get; set; }

        public decimal Total { get; set; }

        public string Comment { get; set; }

        public int GroupNumber { get; set; }

        public DateTime CreatedAt { get; set; }

        public bool UseInServicePercentage { get; set; }

        /// <summary>
        /// Null unless assigned; the DTO applies no ordering or uniqueness to the modifiers.
        /// </summary>
        public IEnumerable<OrderItemModifierDto> Modifiers { get; set; }

        /// <summary>
        /// Stored as supplied; nothing in this class computes it from Modifiers.
        /// </summary>
        public int ModifierHash { get; set; }
    }
}
