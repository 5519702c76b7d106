namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Sort direction of the order lists.
    /// </summary>
    public enum OrderBy
    {
        Ascending = 0,
        Descending = 1,
    }
}
