namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of an account transaction.
    /// </summary>
    public enum TransactionState
    {
        New = 0,
        Accepted = 1,
        Canceled = 2,
        Pending = 3,
        Disabled = 4,
        CanceledByUpdating = 5,
        Active = New,
        Done = Accepted,
        Success = Accepted,
    }
}
