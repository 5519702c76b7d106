namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of a product, stored as its number.
    /// </summary>
    public enum ProductType
    {
    }
}
