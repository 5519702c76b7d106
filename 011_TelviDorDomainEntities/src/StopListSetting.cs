/*
 * Holds one notify flag plus the Interval and Throttle integers for the stop list.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class StopListSetting : BaseEntity
    {
        public bool NotifyWebEvnovik { get; set; }
        public int Interval { get; set; }
        public int Throttle { get; set; }
    }
}
