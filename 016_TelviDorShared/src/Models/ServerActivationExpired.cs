namespace TelviDor.Shared.Models
{
    /// <summary>
    /// Licence state as the server computes it; same numbers as ServerAcivationExpired on the
    /// client.
    /// </summary>
    public enum ServerActivationExpired
    {
        Active = 0,
        InactiveButAdditionalDayActive = 1,
        Expired = 2
    }
}
