/*
 * Links one order item to its product, an optional recipe snapshot and a creation time, for
 * self-price work.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class OrderItemSelfPrice
    {
        /// <summary>
        /// Lets the object be built with an initializer. The ids start at 0, the snapshot at null
        /// and Created at DateTime.MinValue.
        /// </summary>
        public OrderItemSelfPrice() { }

        public OrderItemSelfPrice(int orderItemId, int productId, int? recipeSnapshootId, DateTime created)
        {
            OrderItemId = orderItemId;
            ProductId = productId;
            RecipeSnapshootId = recipeSnapshootId;
            Created = created;
        }
        
        /// <summary>
        /// МПП заказа
        /// </summary>
        public int OrderItemId { get; set; }

        /// <summary>
        /// Блюдо
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// id снапшот
        /// </summary>
        public int? RecipeSnapshootId { get; set; }

        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime Created { get; set; }
    }
}
