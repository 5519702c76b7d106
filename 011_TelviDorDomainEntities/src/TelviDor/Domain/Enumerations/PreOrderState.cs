namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of a pre-order.
    /// </summary>
    public enum PreOrderState
    {
        New = 0,
        Confirmed = 1,
        Accepted = 2,
        Canceled = 3,
        Rejected = 4,
        Close = 5,
        Created = New,
        Active = Confirmed,
    }
}
