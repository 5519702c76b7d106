namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of a ready-product or stop-list document.
    /// </summary>
    public enum ReadyProductDocumentState
    {
        Created = 0,
        Accepted = 1,
        Canceled = 2,
    }
}
