/*
 * Holds the amount for one payment type; both values come through its only constructor, since
 * there is no parameterless one.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class WorkerShiftTransactionTypeAndAmountDto
{
    public WorkerShiftTransactionTypeAndAmountDto(PaymentType paymentType, decimal amount)
    {
        PaymentType = paymentType;
        Amount = amount;
    }

    public PaymentType PaymentType { get; set; }
    public decimal Amount { get; set; }
}
