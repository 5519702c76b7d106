/*
 * Holds a reserved order with its totals, discount figures, delivery and service values, customer
 * contact, table links, prepayments and items. The discount and total values are independent
 * properties, and nothing here computes DiscountTotal or Total from the others. OrderId,
 * CanceledWorkerId, TableModelId, TableSyncId and SyncId are nullable. The PrePayments and
 * PreOrderItems collections are null unless assigned. Url is fixed as "preOrder".
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PreOrderDto : IDto
    {
        public int Id { get; set; }

        public DateTime ReservedAt { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        public decimal Total { get; set; }

        public decimal DiscountPercent { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal DeliveryPrice { get; set; }

        public decimal ServicePercentage { get; set; }

        public bool DeliveryPriceIncluded { get; set; }

        public int? OrderId { get; set; }

        public int WorkerId { get; set; }

        public int? CanceledWorkerId { get; set; }

        public int State { get; set; }

        public int OrderType { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string CustomerAddress { get; set; }

        public int? TableModelId { get; set; }

        public Guid? TableSyncId { get; set; }

        public int WorkerShiftId { get; set; }

        public Guid? SyncId { get; set; }

        public IEnumerable<PrePaymentDto> PrePayments { get; set; }

        public IEnumerable<PreOrderItemDto> PreOrderItems { get; set; }

        public string Url { get { return "preOrder"; } }
    }
}
