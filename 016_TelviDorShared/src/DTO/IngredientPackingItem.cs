/*
 * Packaging choice made of a coefficient, a title and an id. Its only constructor requires all
 * three values.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredientPackingItem
    {
        public IngredientPackingItem(decimal coefficient, string title, int id)
        {
            Coefficient = coefficient;
            Title = title;
            Id = id;
        }

        public decimal Coefficient { get; set; }
        public string Title { get; set; }
        public int Id { get; set; }
    }
}
