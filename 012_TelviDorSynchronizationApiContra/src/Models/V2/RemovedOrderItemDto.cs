/*
 * Carries the line's product, price, count, total and optional worker. It adds the removal time,
 * the cancel reason object, and the creating terminal's token instead of its id.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// Item removed from an order, sent nested in OrderDto.
    /// </summary>
    public class RemovedOrderItemDto
    {
        public int Id { get; set; }

        public int OrderId { get; set; }

        public int ProductId { get; set; }

        public decimal Price { get; set; }

        public decimal Count { get; set; }

        public decimal Total { get; set; }

        public int? WorkerId { get; set; }

        public bool IsTakeAway { get; set; }

        public DateTime RemovedAt { get; set; }

        public CancelReasonOrderDto CancelReason { get; set; }

        public string CreatedTerminalToken { get; set; }
    }
}
