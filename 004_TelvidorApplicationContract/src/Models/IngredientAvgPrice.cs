/*
 * Average unit price of one ingredient, together with the quantity it covers.
 */
namespace Telvidor.Application.Contract.Models
{
    public class IngredientAvgPrice
    {
        /// <summary>
        /// The parameter order is ingredientId, quantity, then averagePrice, which differs from the
        /// order of the properties below.
        /// </summary>
        public IngredientAvgPrice(int ingredientId, decimal quantity, decimal averagePrice)
        {
            IngredientId = ingredientId;
            AveragePrice = averagePrice;
            Quantity = quantity;
        }

        public decimal Quantity { get; set; }

        public int IngredientId { get; set; }

        public decimal AveragePrice { get; set; }
    }
}
