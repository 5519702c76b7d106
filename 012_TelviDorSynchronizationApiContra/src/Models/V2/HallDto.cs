/*
 * Describes one hall by title, priority, a decimal Percent, active and deleted flags, and a Guid
 * SyncId of the same type as HallLayoutDto.HallSyncId.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class HallDto : IDto
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public bool IsActive { get; set; }
        public string Title { get; set; }
        public decimal Percent { get; set; }
        public bool IsDeleted { get; set; }
        public Guid SyncId { get; set; }

        public string Url => "hall";
    }

}
