namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Kind of message queued for kitchen screens; Payload is shaped by it.
    /// </summary>
    public enum KDSMessageType
    {
        NewCreated = 0,
        Update = 1,
        Canceled = 2,
        GuestItemChangedTable = 3,
        TableUnioned = 4,
        RemoveAfterSeparated = 5,
        TableSwapped = 6,
    }
}
