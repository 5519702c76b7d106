namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Which document set an ingredient cost price.
    /// </summary>
    public enum IngredientSelfPriceModelType
    {
        Income = 0,
        Movement = 1,
        Creation = 2,
        SemiProductCreation = 3,
        CreatedDateBased = 4,
    }
}
