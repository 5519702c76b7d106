namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of a stock movement between warehouses.
    /// </summary>
    public enum MovementStatus
    {
        Created = 0,
        Accepted = 1,
        Canceled = 2,
        InProcess = 3,
        Ready = 4,
        Unknown = 5,
        None = Created,
    }
}
