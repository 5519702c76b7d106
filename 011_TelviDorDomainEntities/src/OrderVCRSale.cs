/*
 * A sale response record for one Order, with an optional VCRDevice, a state and an OrderVCRRefund
 * navigation.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class OrderVCRSale : VCResponseEntityBase
    {
        public string GeneratedId { get; set; }

        /// <summary>
        /// Nullable, so a sale need not name a device.
        /// </summary>
        public int? VCRDeviceId { get; set; }
        public VCRDevice VCRDevice { get; set; }

        public int OrderId { get; set; }

        public Order Order { get; set; }

        public OrderVCRState State { get; set; }
        public OrderVCRRefund OrderVCRRefund { get; set; }
    }
}
