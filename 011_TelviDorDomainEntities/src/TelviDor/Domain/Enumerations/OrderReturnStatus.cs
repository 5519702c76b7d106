namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of an order return.
    /// </summary>
    public enum OrderReturnStatus
    {
        New = 0,
        Confirmed = 1,
        Canceled = 2,
        Accepted = Confirmed,
        Closed = Confirmed,
        Cancelled = Canceled,
    }
}
