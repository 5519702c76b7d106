/*
 * Carries a list of order payments together with a change amount.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ChangeOrderPaymentDto
    {
        public decimal Change { get; set; }

        public IEnumerable<PaymentOrderDto> Payments { get; set; }
    }
}
