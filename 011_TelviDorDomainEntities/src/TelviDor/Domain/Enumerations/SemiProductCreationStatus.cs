namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of a semi-product creation document (1 is accepted).
    /// </summary>
    public enum SemiProductCreationStatus
    {
        New = 0,
        Accepted = 1,
        Canceled = 2,
        Produced = Accepted,
    }
}
