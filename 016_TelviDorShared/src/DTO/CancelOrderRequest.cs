/*
 * Carries an optional reason id and a comment for cancelling an order, both set by its one
 * constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class CancelOrderRequest
    {
        public CancelOrderRequest(int? reasonId, string comment)
        {
            ReasonId = reasonId;
            Comment = comment;
        }

        public int? ReasonId { get; set; }
        public string Comment { get; set; }
    }
}
