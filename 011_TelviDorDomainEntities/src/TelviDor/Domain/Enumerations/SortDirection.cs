namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Sort direction.
    /// </summary>
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1,
    }
}
