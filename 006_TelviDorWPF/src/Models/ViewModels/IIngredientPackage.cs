/*
 * Ingredient package contract exposing only a settable integer identifier.
 */
namespace TelviDor.WPF.Models.ViewModels
{
    public interface IIngredientPackage
    {
        int Id { get; set; }
    }
}
