using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Names the shift queries use for the correction transactions: a correction booked into a
    /// shift for an order of another (closed) shift is an order correction income or outcome.
    /// </summary>
    public static class TransactionType
    {
        public const PaymentTransactionType WorkerShiftCorrections = PaymentTransactionType.OrderCorrectionIncome;
        public const PaymentTransactionType WorkerShiftCorrectionsNegative = PaymentTransactionType.OrderCorrectionOutcome;
        public const PaymentTransactionType CorrelationPositiveDiff = PaymentTransactionType.OrderCorrectionIncome;
        public const PaymentTransactionType CorrelationNegativeDiff = PaymentTransactionType.OrderCorrectionOutcome;
    }
}
