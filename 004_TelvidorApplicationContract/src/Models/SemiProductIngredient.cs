/*
 * An ingredient or product used in a semi-product, with its portion yield and average-price
 * entries.
 */
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class SemiProductIngredient
    {
        public int? ProductId { get; set; }

        public int? IngredientId { get; set; }

        public decimal PortionYield { get; set; }

        public IEnumerable<IngredientAvgPrice> IngredientAvgPrices { get; set; }

        /// <summary>
        /// Returns ProductId when it is set, otherwise IngredientId. For example, ProductId null
        /// and IngredientId 7 give 7. If both are null, reading Value throws
        /// InvalidOperationException.
        /// </summary>
        public int GetId() => ProductId.HasValue ? ProductId.Value : IngredientId.Value;
    }
}
