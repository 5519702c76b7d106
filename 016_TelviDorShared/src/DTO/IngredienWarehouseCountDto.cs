/*
 * Pairs an ingredient with its count in one warehouse.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredienWarehouseCountDto
    {
        public int WarehouseId { get; set; }
        public IngredientDto Ingredient { get; set; }
        public decimal Count { get; set; }
    }
}
