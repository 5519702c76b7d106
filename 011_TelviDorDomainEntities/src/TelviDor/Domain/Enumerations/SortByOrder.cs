namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Field the order lists are sorted by.
    /// </summary>
    public enum SortByOrder
    {
        CreatedAt = 0,
        DateOfCreation = CreatedAt,
    }
}
