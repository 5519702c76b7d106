/*
 * Holds the summary fields shared by several order views: id, number, creation time, total,
 * creating worker, comment, external order and payment state, status and printed flag.
 * HallOrderDTO, OrderedProductDto, RestoredOrder and TableModelDTO derive from it. It differs only
 * in letter case from the unrelated OrderBaseDto.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO
{
    public class OrderBaseDTO
    {
        public int OrderId { get; set; }
        public string OrderNumber { get; set; }
        public DateTime Created { get; set; }
        public decimal Total { get; set; }
        public int? WorkerCreatedId { get; set; }
        public string WorkerFIO { get; set; }
        public string Comment { get; set; }
        public ExternalOrderType ExternalOrderType { get; set; }
        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
        public OrderStatus Status { get; set; }
        public string ExternalName { get; set; }
        public bool Printed { get; set; }
    }
}
