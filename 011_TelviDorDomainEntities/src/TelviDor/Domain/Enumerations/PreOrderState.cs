namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of a pre-order: new until an order is made from it.
    /// </summary>
    public enum PreOrderState
    {
        New = 0,
        Accepted = 1,
        Canceled = 2,
        Rejected = 3,
        Close = 4,
        Created = New,
        Active = New,
        Confirmed = Accepted,
    }
}
