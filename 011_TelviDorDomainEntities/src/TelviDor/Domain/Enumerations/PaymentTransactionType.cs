namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of money movement on an account. ShiftOpening is stored as 4 (WorkerShift: the opening
    /// float a worker shift books). The other names the code uses for the same kinds are aliases.
    /// </summary>
    public enum PaymentTransactionType
    {
        Income = 0,
        Outcome = 1,
        Collection = 2,
        Movement = 3,
        ShiftOpening = 4,
        OrderPayment = 5,
        DebtPayment = 6,
        PrePayment = 7,
        Refund = 8,
        ExternalPayment = 9,
        OrderCorrectionIncome = 10,
        OrderCorrectionOutcome = 11,
        ShiftClosing = 12,
        Correction = 14,
        CorrectionPayment = 15,
        Payroll = 16,
        WorkerShift = ShiftOpening,
        WorkerShiftClose = ShiftClosing,
        Transfer = Movement,
        Move = Movement,
        Pay = Outcome,
        Outgo = Outcome,
        WithDraw = Outcome,
        Encashment = Collection,
        Payment = OrderPayment,
    }
}
