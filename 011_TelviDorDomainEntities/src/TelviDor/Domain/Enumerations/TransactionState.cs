namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of an account transaction. Only accepted transactions count in balances; the other
    /// names the code uses are aliases.
    /// </summary>
    public enum TransactionState
    {
        New = 0,
        Accepted = 1,
        Canceled = 2,
        CanceledByUpdating = 3,
        Disabled = 4,
        Pending = New,
        Done = Accepted,
        Success = Accepted,
        Active = Accepted,
    }
}
