/*
 * One line of an order, tied to it by OrderId, with price, count, total and optional worker data.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CallCenterOrderItem
    {
        public int Id { get; set; }
        public int OrderId { get; set; }

        public int ProductId { get; set; }

        public string Comment { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Count is decimal, so fractional amounts such as 0.5 fit; Total is carried as given and
        /// is not computed from Price and Count here.
        /// </summary>
        public decimal Count { get; set; }
        public decimal Total { get; set; }

        public int? WorkerId { get; set; }

        public DateTime CreatedAt { get; set; }

        public decimal WorkerPercent { get; set; }
        public bool UseInServicePercentage { get; set; }

        public int ArticulId { get; set; }
    }
}
