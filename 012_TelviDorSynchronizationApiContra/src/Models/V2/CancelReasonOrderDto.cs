/*
 * Links an order to a cancel reason by SyncId, with the order's own comment and write-off choice.
 * It has no route of its own.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class CancelReasonOrderDto
    {
        public Guid SyncId { get; set; }
        public string Comment { get; set; }
        public bool ShouldWriteOffStock { get; set; }
    }
}
