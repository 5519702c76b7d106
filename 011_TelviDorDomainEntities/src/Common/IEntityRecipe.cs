namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// Something a recipe belongs to: a product or an ingredient (semi-product), never both.
    /// </summary>
    public interface IEntityRecipe
    {
        int? ProductId { get; set; }
        int? IngredientId { get; set; }
    }
}
