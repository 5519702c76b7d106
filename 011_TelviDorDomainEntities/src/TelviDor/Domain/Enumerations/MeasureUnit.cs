namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Fiscal measure unit of a product, stored and sent to the register as its number.
    /// </summary>
    public enum MeasureUnit
    {
    }
}
