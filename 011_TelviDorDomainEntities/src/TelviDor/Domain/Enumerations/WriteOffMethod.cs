namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// How the stock of a product is written off when it is sold.
    /// </summary>
    public enum WriteOffMethod
    {
        Ingredient = 0,
        Product = 1,
        ProductLeftovers = 2,
    }
}
