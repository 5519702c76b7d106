namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// What a printed line shows next to the product.
    /// </summary>
    public enum PrintProductPropertyItem
    {
        Count = 0,
        Total = 1,
        Price = 2,
        ProductTitleAndPrice = 3,
        kitchen = 4,
    }
}
