namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of an order return. A return is in effect from the start; canceled returns (2) are
    /// left out of every total. The other names the code uses are aliases.
    /// </summary>
    public enum OrderReturnStatus
    {
        New = 0,
        Canceled = 2,
        Confirmed = New,
        Accepted = New,
        Closed = New,
        Cancelled = Canceled,
    }
}
