/*
 * Cancellation command naming the order, its version and the cancelling worker's id.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CancelCallCenterOrder
    {
        public int Version { get; set; }
        public int OrderId { get; set; }

        public int CanceledWorkerId { get; set; }
    }
}
