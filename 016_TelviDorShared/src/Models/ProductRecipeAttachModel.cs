/*
 * Links a product to a recipe by id and title, with an overwrite flag.
 */
namespace TelviDor.Shared.Models;

public class ProductRecipeAttachModel
{
    public bool OverWrite { get; set; }
    public string RecipeTitle { get; set; }
    public int ProductId { get; set; }
    public int RecipeId { get; set; }
}
