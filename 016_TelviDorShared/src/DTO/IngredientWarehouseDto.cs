/*
 * Stock state of an ingredient in one warehouse: remainder, self price and whether that price is
 * set.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredientWarehouseDto
    {
        /// <summary>
        /// This is the only constructor, so every instance starts with all four values.
        /// </summary>
        public IngredientWarehouseDto(int warehouseId, decimal remainder, decimal selfPrice, bool hasSelfPrice)
        {
            WarehouseId = warehouseId;
            Remainder = remainder;
            SelfPrice = selfPrice;
            HasSelfPrice = hasSelfPrice;
        }

        public int WarehouseId { get; set; }
        public decimal Remainder { get; set; }
        public decimal SelfPrice { get; set; }
        public bool HasSelfPrice { get; set; }
    }
}
