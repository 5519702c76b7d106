namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Cloud answer for a call-centre order; the numbers follow the cloud's order status, Error is
    /// any failure.
    /// </summary>
    public enum CallCenterOrderOutboxStatus
    {
        Pending = 0,
        Accepted = 1,
        Rejected = 2,
        Expired = 3,
        OK = 4,
        Queue = 5,
        InProcess = 6,
        Error = 7,
    }
}
