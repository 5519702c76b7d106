/*
 * Pairs a payment amount with its payment type; the constructor sets both, and both stay settable
 * afterwards.
 */
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Services;

internal class PaymentDuringShift
{
    public PaymentDuringShift(decimal amount, PaymentType paymentType)
    {
        Amount = amount;
        PaymentType = paymentType;
    }

    public decimal Amount { get; set; }

    public PaymentType PaymentType { get; set; }
}
