namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Kind of order screen a style is for.
    /// </summary>
    public enum TvType
    {
        Standard = 0,
    }
}
