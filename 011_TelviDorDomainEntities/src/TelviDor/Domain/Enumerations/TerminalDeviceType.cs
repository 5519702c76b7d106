namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of terminal device; rows were filled from OSFamily with 1 desktop and 2 mobile.
    /// </summary>
    public enum TerminalDeviceType
    {
        Unknown = 0,
        Desktop = 1,
        Mobile = 2,
        Windows = Desktop,
    }
}
