/*
 * Ingredient income summary with count received, average price and total. Total is stored, not
 * computed from the others.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredientIncomeDto
    {
        public IngredientDto Ingredient { get; set; }
        public decimal IncomeCount { get; set; }
        public decimal AveragePrice { get; set; }
        public decimal Total { get; set; }
    }
}
