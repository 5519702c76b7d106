namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of media file shown on the customer screen, stored as its number.
    /// </summary>
    public enum MediaType
    {
    }
}
