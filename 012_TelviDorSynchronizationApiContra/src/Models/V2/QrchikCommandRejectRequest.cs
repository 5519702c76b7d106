/*
 * Rejection payload: a numeric error code and a message.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class QrchikCommandRejectRequest
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
