/*
 * Completion request naming an order id and a worker shift id.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class OrderCompletedRequest
    {
        public int OrderId { get; set; }
        public int WorkerShiftId { get; set; }
    }
}
