namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Built-in kind of a transaction category; the seed data fixes 1 shift opening, 4 transfers, 6
    /// external sources and 7 supplier debts, and seeds 2 shift closing and 3 the cash operations
    /// that closing a shift books its payments under (WithOrder, OrderAmount, Shift). None (Out) is
    /// a category the user made.
    /// </summary>
    public enum PaymentTransactionCategoryType
    {
        None = 0,
        OpenShift = 1,
        CloseShift = 2,
        CashTransaction = 3,
        AccountTransfer = 4,
        ExternalPaymentSource = 6,
        Debts = 7,
        PostponedOrder = 8,
        OrderCancelReasons = 9,
        Out = None,
        ShiftOpening = OpenShift,
        ShiftClosing = CloseShift,
        ClosingShift = CloseShift,
        Transfer = AccountTransfer,
        WithOrder = CashTransaction,
        OrderAmount = WithOrder,
        Shift = WithOrder,
    }
}
