namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// What a click on a table does, stored as its number (0 for existing settings).
    /// </summary>
    public enum TableClickStrategy
    {
    }
}
