/*
 * Pairs a kiosk payment status with a created kiosk order response.
 */
namespace TelviDor.Shared.DTO
{
    public class KioskOrderStatusResponse
    {
        public KioskPaymentStatus Status { get; set; }

        public KioskOrderCreatedResponse Order { get; set; }
    }
}
