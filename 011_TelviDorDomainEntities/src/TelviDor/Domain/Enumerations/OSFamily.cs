namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Operating system of a terminal. Stored by name; the old numeric values were 1 Windows, 2
    /// Android, 3 iOS.
    /// </summary>
    public enum OSFamily
    {
        Unknown = 0,
        Windows = 1,
        Android = 2,
        iOS = 3,
        Linux = 4,
        ChromeOS = 5,
        Mobile = 6,
    }
}
