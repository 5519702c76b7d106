using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// How many devices of one kind the installation may connect. Count holds the number in the
    /// encoded form the device service writes and reads back.
    /// </summary>
    public class AppDevice : BaseEntity
    {
        public AppDeviceType DeviceType { get; set; }
        public string Count { get; set; }
    }
}
