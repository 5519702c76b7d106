/*
 * One line of a warehouse movement: article and ingredient ids, quantity, price, and an optional
 * packing id.
 */
namespace Telvidor.Application.Contract.Models
{
    public class MovementItemDto
    {
        public int Id { get; set; }

        public int ArticulId { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public int IngredientId { get; set; }

        public int? IngredientPackingId { get; set; }
    }
}
