/*
 * Wraps an order with its payments, a kitchen comment and an InstantlyCompleteOrder flag.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;

namespace TelviDor.Shared.Request
{
    public class CreateOrderDesktopRequest
    {
        public Order Order { get; set; }
        public IEnumerable<PaymentOrderDto> Payments { get; set; }
        public string CommentToKitchen { get; set; }
        public bool InstantlyCompleteOrder { get; set; }
    }
}
