namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of a payment made outside the register (online, QR). Paid orders are those with 0 or
    /// 2. Closed has a value of its own; the other names the code uses are aliases of these stages.
    /// </summary>
    public enum ExternalPaymentStatus
    {
        None = 0,
        NotPayed = 1,
        Paid = 2,
        Canceled = 3,
        WaitingForSettlement = 4,
        NeedRefund = 5,
        Closed = 6,
        NotSet = None,
        Created = NotPayed,
        Waiting = NotPayed,
        Wait = NotPayed,
        WaitingCheckout = NotPayed,
        NotStarted = NotPayed,
        Registered = NotPayed,
        PaymentPending = NotPayed,
        Processing = NotPayed,
        Approving = NotPayed,
        QuavonoOrderPaying = NotPayed,
        Payed = Paid,
        Success = Paid,
        PaymentAccepted = Paid,
        PaymentReceived = Paid,
        QuavonoOrderPaymentAccepted = Paid,
        Confirmed = Paid,
        Confiremd = Paid,
        Approved = Paid,
        Failed = Canceled,
    }
}
