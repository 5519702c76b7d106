/*
 * Request that names the product a recipe is created for.
 */
namespace TelviDor.Shared.Models
{
    public class CreateRecipeProduct
    {
        public int ProductId { get; set; }
    }
}
