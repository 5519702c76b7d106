namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of an ingredient write-off; only finished (1) write-offs count in stock
    /// movements, and only they can be canceled.
    /// </summary>
    public enum WriteoffStatus
    {
        Waiting = 0,
        Finished = 1,
        Canceled = 2,
        Active = Finished,
        Successfuly = Finished,
        Writedoff = Finished,
    }
}
