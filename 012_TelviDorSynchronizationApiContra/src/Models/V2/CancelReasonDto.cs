/*
 * Describes one cancellation reason, identified by both an int Id and a Guid SyncId, with flags
 * for stock write-off, a required comment, activity and soft deletion.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class CancelReasonDto:IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public Guid SyncId { get; set; }
        public bool ShouldWriteOffStock { get; set; }
        public bool IsDeleted { get; set; }
        public bool RequiresComment { get; set; }
        public bool IsActive { get; set; }
        public int AccountId { get; set; }

        public string Url => "cancelReason";
    }
}
