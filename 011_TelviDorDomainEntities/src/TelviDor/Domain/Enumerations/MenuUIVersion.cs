namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Layout of the menu on the register.
    /// </summary>
    public enum MenuUIVersion
    {
        DEFAULT = 0,
        NESTED = 1,
    }
}
