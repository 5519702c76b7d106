namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// How the time of a timed service is counted, stored as its number.
    /// </summary>
    public enum ServiceTimingMode
    {
    }
}
