/*
 * Response that carries a single order id and nothing else.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CallCenterOrderResponse
    {
        public int OrderId { get; set; }
    }
}
