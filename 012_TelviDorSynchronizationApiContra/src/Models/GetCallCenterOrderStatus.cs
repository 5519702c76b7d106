/*
 * Status result for one order number: an enum status plus optional error details.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class GetCallCenterOrderStatus
    {
        public string OrderNumber { get; set; }
        public CallCenterOrderStatusErrorData ErrorData { get; set; }
        public CallCenterOrderStatusEnum Status { get; set; }
    }

    /// <summary>
    /// Error text and numeric code, held in the ErrorData property.
    /// </summary>
    public class CallCenterOrderStatusErrorData
    {
        public string Error { get; set; }
        public int ErrorCode { get; set; }
    }
}
