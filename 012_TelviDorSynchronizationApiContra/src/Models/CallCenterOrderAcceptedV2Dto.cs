/*
 * Acknowledgement for one order, keyed by order number and version, with a success flag, an error
 * message and a numeric code.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CallCenterOrderAcceptedV2Dto
    {
        public string OrderNumber { get; set; }
        public int Version { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
    }
}
