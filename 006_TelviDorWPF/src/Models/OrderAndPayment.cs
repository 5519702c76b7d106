/*
 * Pairs an order entity with its payment records so both travel together as one object.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;

namespace TelviDor.WPF.Models
{
    public class OrderAndPayment
    {
        public Order Order { get; set; }

        public IEnumerable<PaymentOrderDto> OrderPayments { get; set; }
    }
}
