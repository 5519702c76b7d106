/*
 * Pairs an application device type with a count.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class AppPermision
    {
        public AppDeviceType DeviceType { get; set; }
        public int Count { get; set; }
    }
}
