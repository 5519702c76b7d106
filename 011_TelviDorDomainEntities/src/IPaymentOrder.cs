/*
 * Contract for a payment that ties an amount and method to an order.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities;

public interface IPaymentOrder
{
    int Id { get; set; }

    int OrderId { get; set; }

    decimal PaymentAmount { get; set; }

    PaymentMethod PaymentMethod { get; set; }
}
