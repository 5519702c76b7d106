namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of a product category, stored as its number.
    /// </summary>
    public enum CategoryType
    {
    }
}
