/*
 * One row of the canceled-items report: a product line removed from an order, with table, date,
 * count, price, total, reason, comment and the workers involved.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models
{
    public class CanceledItemReportModel
    {
        public string TableTitle { get; set; }
        public DateTime Date { get; set; }
        public int OrderId { get; set; }
        public decimal Count { get; set; }
        public decimal ProductPrice { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Three separate workers are tracked: WorkerId, the order's creator and the order's
        /// closer. Each id is nullable and pairs with the name field of the same suffix.
        /// </summary>
        public int? WorkerId { get; set; }
        public int? WorkerIdCreatedOrder { get; set; }
        public int? WorkerIdClosedOrder { get; set; }
        public string WorkerName { get; set; }
        public string WorkerNameCreatedOrder { get; set; }
        public string WorkerNameClosedOrder { get; set; }
        public OrderType OrderType { get; set; }
        public string Comment { get; set; }
        public string ReasonName { get; set; }
        public bool WithWriteoff { get; set; }
        /// <summary>
        /// Modifiers of the canceled line, in the same shape the category report uses for product
        /// rows.
        /// </summary>
        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
    }
}
