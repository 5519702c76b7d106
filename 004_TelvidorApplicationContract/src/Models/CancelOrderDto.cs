/*
 * Request to cancel an order. It carries the order id, an optional worker and reason, a comment,
 * and flags for worker-shift validation and external cancellation.
 */
using TelviDor.Shared;


namespace Telvidor.Application.Contract.Models
{
    public class CancelOrderDto
    {
        public CancelOrderDto(int orderId, int? workerId, bool validateWorkerShift, int? reasonId, string cancelComment)
        {
            OrderId = orderId;
            WorkerId = workerId;
            ValidateWorkerShift = validateWorkerShift;
            CancelComment = cancelComment;
            ReasonId = reasonId;
        }

        public int OrderId { get; set; }

        public int? WorkerId { get; set; }

        public bool ValidateWorkerShift { get; set; }

        /// <summary>
        /// The constructor does not set this property, so it stays false unless the caller assigns
        /// it afterwards.
        /// </summary>
        public bool CancelingFromExternal { get; set; }

        public int? ReasonId { get; set; }

        public string CancelComment { get; set; }
    }
}
