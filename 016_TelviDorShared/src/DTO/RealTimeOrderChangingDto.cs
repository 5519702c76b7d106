/*
 * Real-time kitchen-display messages: an order change carrying its products, and a cancellation.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class RealTimeOrderChangingDto
    {
        /// <summary>
        /// String id, unlike the int ids used elsewhere.
        /// </summary>
        public string Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public KDSOrderItemDto CurrentProductChanged { get; set; }

        public IEnumerable<KDSOrderItemDto> Products { get; set; }
    }

    public class RealTimeOrderCanceled
    {
        public string Id { get; set; }
    }
}
