namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// The save interceptor stamps the terminal that created and last changed the row.
    /// </summary>
    public interface ITrackTerminal
    {
        int? CreatedTerminalId { get; set; }
        int? LastUpdatedTerminalId { get; set; }
    }
}
