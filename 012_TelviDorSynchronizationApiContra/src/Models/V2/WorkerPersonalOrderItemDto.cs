/*
 * One item of a worker's personal order: product id, count, price and creation time.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class WorkerPersonalOrderItemDto
    {
        public int Id { get; set; }

        public int ProductId { get; set; }

        public decimal Count { get; set; }

        public decimal Price { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
