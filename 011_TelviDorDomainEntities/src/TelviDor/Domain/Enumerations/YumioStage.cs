namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Stage of a Yumio delivery.
    /// </summary>
    public enum YumioStage
    {
        Canceled = 0,
        Failed = 1,
    }
}
