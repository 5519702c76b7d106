/*
 * Holds the data for one payment: its amount, type, method, account, order and shift ids, change
 * given, close time and an optional worker.
 */
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Services;

internal class OPayment
{
    public decimal Amount { get; set; }

    public PaymentType Type { get; set; }

    public int PaymentMethodId { get; set; }

    public int AccountId { get; set; }

    public int OrderId { get; set; }

    public int ShiftId { get; set; }

    public decimal Change { get; set; }

    public DateTime Closed { get; set; }

    public int? WorkerId { get; set; }
}
