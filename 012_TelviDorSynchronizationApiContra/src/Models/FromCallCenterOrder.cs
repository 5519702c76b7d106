/*
 * Full inbound order: totals and discounts, creating and closing workers, customer and address
 * DTOs from the V2 namespace, flags, comments, an order type code, and collections of items and
 * payments.
 */
using System;
using System.Collections.Generic;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class FromCallCenterOrder
    {
        public int Id { get; set; }
        public string IdempotencyId { get; set; }
        public decimal Total { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal PayedTotal { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Both worker ids are nullable, so an order can arrive without a creating or a closing
        /// worker.
        /// </summary>
        public int? WorkerCreatedId { get; set; }
        public int? WorkerClosedId { get; set; }
        public CustomerDto Customer { get; set; }
        public CustomerAddressDto CustomerAddress { get; set; }
        /// <summary>
        /// A percent, an absolute amount and TotalDiscount are all carried; nothing in this type
        /// derives one from another.
        /// </summary>
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public string OrderNumber { get; set; }
        public bool SendTax { get; set; }
        public bool DeliveryPriceIncluded { get; set; }
        public int Version { get; set; }
        public decimal DeliverPrice { get; set; }
        public int ToCompanyId { get; set; }
        public string KitchenComment { get; set; }
        public string ChequeComment { get; set; }
        public int OrderType { get; set; }
        /// <summary>
        /// Items and payments reuse CallCenterOrderItem and CallCenterOrderPayment, and each of
        /// those also carries its own OrderId.
        /// </summary>
        public IEnumerable<CallCenterOrderItem> OrderItems { get; set; }
        public IEnumerable<CallCenterOrderPayment> OrderPayments { get; set; }
    }
}
