/*
 * Service entry with title and code strings, active, deleted and sync flags, a service-percentage
 * flag, and one RateSchedule reference.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class Service : BaseEntity, INeedSync, ISyncable, IArticul
    {
        public string Title { get; set; }
        public string Icps { get; set; }
        public string BarCode { get; set; }
        public string PackageCode { get; set; }
        public string PackageCodeRu { get; set; }
        public string PackageCodeUz { get; set; }



        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsActive { get; set; }
        public bool UseServicePercentage { get; set; }
        /// <summary>
        /// A single reference that RateSchedule.ServiceId points back to, so a service links to at
        /// most one schedule.
        /// </summary>
        public RateSchedule RateSchedule { get; set; }
    }
}
