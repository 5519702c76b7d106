namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of element on a hall layout.
    /// </summary>
    public enum LayoutElementType
    {
        Table = 0,
        Image = 1,
        TableType = Table,
    }
}
