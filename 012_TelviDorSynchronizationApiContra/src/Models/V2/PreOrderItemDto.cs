/*
 * Transfer shape for one pre-order line, keyed by its own Id and its PreOrderId. WorkerId is a
 * plain int here, whereas order lines allow a null worker. UseInServicePercentage is carried as a
 * flag with the line.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PreOrderItemDto
    {
        public int Id { get; set; }

        public int PreOrderId { get; set; }

        public int ProductId { get; set; }

        public decimal Price { get; set; }

        public decimal Count { get; set; }

        public decimal Total { get; set; }

        public int GroupNumber { get; set; }

        public int WorkerId { get; set; }

        public string Comment { get; set; }

        public DateTime CreatedAt { get; set; }

        public bool UseInServicePercentage { get; set; }
    }
}
