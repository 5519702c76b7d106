/*
 * Acceptance report for one order: its number, order id and food-point order id, version, success
 * flag, error message and code, and an event name string.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class OrderAcceptedRequest
    {
        public string OrderNumber { get; set; }
        public int OrderId { get; set; }
        public int FoodPointOrderId { get; set; }
        public int Version { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
        public string Event { get; set; }
    }
}
