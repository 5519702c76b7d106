namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of an inventory count.
    /// </summary>
    public enum InventoryStatus
    {
        Created = 0,
        Inprogress = 1,
        Accepted = 2,
        Canceled = 3,
        Deleted = 4,
        New = Created,
        Completed = Accepted,
    }
}
