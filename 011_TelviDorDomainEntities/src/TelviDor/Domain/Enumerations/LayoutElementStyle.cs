namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Shape a table is drawn with on a hall layout, stored as its number (0 for existing
    /// elements).
    /// </summary>
    public enum LayoutElementStyle
    {
    }
}
