namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Whether the counted cash of a shift was short or over.
    /// </summary>
    public enum ShiftDifferenceType
    {
        NoDifference = 0,
        Positive = 1,
        Negative = 2,
        None = NoDifference,
        Plus = Positive,
        Minus = Negative,
    }
}
