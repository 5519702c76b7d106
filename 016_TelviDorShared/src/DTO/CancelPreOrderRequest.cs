/*
 * Names a pre-order and a worker, together with the ids of the prepayments to return.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class CancelPreOrderRequest
    {
        public int Id { get; set; }
        public int WorkerId { get; set; }

        public IEnumerable<int> ReturnedPrePaymentsListId { get; set; }
    }
}
