namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// What happened to a removed order line after its removal. Existing rows were given 1.
    /// </summary>
    public enum RemovedOrderItemState
    {
        None = 0,
        Removed = 1,
        Printed = 2,
        Readed = 3,
        Deleted = 4,
        NotRemoved = None,
    }
}
