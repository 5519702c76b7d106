/*
 * An order id with the nullable ids of the workers who created and closed the order.
 */
namespace TelviDor.Shared.Models
{
    public class OrderIdAndWorkerCreatedAndClosedId
    {
        public int? WorkerCreatedId { get; set; }
        public int? WorkerClosedId { get; set; }
        public int OrderId { get; set; }
    }
}
