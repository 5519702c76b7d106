/*
 * Pre-order create/update request: header fields, the items with their modifier inputs, the
 * pre-payments to keep or add, and a separate list of pre-payment ids. One request can therefore
 * carry new pre-payments alongside ids of existing ones to drop.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class PreOrderRequestDto
    {
        /// <summary>
        /// Identifies the pre-order the request refers to; this class attaches no further meaning
        /// to its value.
        /// </summary>
        public int Id { get; set; }

        public int WorkerId { get; set; }

        public DateTime PreOrderedAt { get; set; }

        public OrderType OrderType { get; set; }

        public int? TableId { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string CustomerAddress { get; set; }

        public string Comment { get; set; }

        public decimal DiscountPercent { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// Supplied by the caller; the request does not derive it from items or discounts.
        /// </summary>
        public decimal Total { get; set; }
        
        public decimal ServicePercentage { get; set; }

        public decimal DeliveryPrice { get; set; }

        public IEnumerable<PreOrderItemRequestDto> PreOrderItems { get; set; }

        public IEnumerable<PreOrderPrePaymentRequestDto> PreOrderPayments { get; set; }
        /// <summary>
        /// Plain ids rather than DTOs; they are meant to refer to pre-payments that already exist.
        /// </summary>
        public IEnumerable<int> RemovedPrePaymentsListId { get; set; }
    }

    public class PreOrderItemRequestDto
    {
        public int Id { get; set; }

        public int ProductId { get; set; }

        public decimal Price { get; set; }

        public decimal Count { get; set; }

        public int GroupNumber { get; set; }

        public string Label { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Uses the input modifier type, unlike the read model's OrderItemModifierDto.
        /// </summary>
        public IEnumerable<Modifier.OrderItemModifierInputDto> Modifiers { get; set; }
    }

    public class PreOrderPrePaymentRequestDto
    {
        /// <summary>
        /// Pairs with RemovedPrePaymentsListId, whose entries are ids of this kind.
        /// </summary>
        public int Id { get; set; }

        public decimal Amount { get; set; }

        public int PaymentMethodId { get; set; }
    }
}
