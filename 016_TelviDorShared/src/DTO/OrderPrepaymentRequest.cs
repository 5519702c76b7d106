/*
 * Lists prepayments to save for an order, plus the ids of prepayments to delete.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class OrderPrepaymentRequest
    {
        public int OrderId { get; set; }

        public IEnumerable<PaymentOrderDto> Prepayments { get; set; }
        
        public IEnumerable<int> DeletedPrepaymentsListId { get; set; }
    }
}
