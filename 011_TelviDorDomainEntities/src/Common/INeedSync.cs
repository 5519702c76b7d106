namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// A row the synchronization sender uploads while NeedSync is set, and clears the flag once
    /// the server has it.
    /// </summary>
    public interface ISyncable
    {
        bool NeedSync { get; set; }
    }

    /// <summary>
    /// The context sets NeedSync on every add or change, so the row is sent again.
    /// </summary>
    public interface INeedSync : ISyncable
    {
    }

    /// <summary>
    /// Has NeedSync, but the context leaves it alone; the code sets it by hand.
    /// </summary>
    public interface INeedSyncManual : ISyncable
    {
    }
}
