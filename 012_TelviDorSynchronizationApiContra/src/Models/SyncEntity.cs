/*
 * Id paired with a sync GUID; the only constructor requires both values.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SyncEntity
    {
        public SyncEntity(int id, Guid syncId)
        {
            Id = id;
            SyncId = syncId;
        }

        public int Id { get; set; }
        public Guid SyncId { get; set; }
    }
}
