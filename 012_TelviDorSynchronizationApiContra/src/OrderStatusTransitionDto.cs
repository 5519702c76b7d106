/*
 * Status change carrying free-form metadata.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts
{
    public sealed class OrderStatusTransitionDto
    {
        public string Status { get; set; }
        public Dictionary<string, object> Metadata { get; set; }

        /// <summary>
        /// Each new instance gets a fresh GUID key and the current local time unless these are
        /// overwritten.
        /// </summary>
        public string IdempotencyKey { get; set; } = Guid.NewGuid().ToString();
        public DateTime OccurredAt { get; set; } = DateTime.Now;
    }
}
