namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of a stock item.
    /// </summary>
    public enum IngredientType
    {
        Ingredient = 0,
        Goods = 1,
        Needs = 2,
        Finished = 3,
        NonAlco = 4,
        InformationalUseOnly = 5,
        Common = Ingredient,
    }
}
