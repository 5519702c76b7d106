namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Stage of a remote update of a terminal.
    /// </summary>
    public enum TerminalUpdateStage
    {
        None = 0,
        Requested = 1,
        StartUpdating = 2,
        ErrorUpdating = 3,
        RebootRequested = 4,
    }
}
