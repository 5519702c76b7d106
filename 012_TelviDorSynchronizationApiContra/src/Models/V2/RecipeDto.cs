/*
 * Defines a recipe with a nullable ProductId and a nullable IngredientId, a write-off method code,
 * a portion yield and its RecipeItems, which are null unless set. Url is "recipe".
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class RecipeDto : IDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int? ProductId { get; set; }
        public int? IngredientId { get; set; }
        public int WriteoffMethod { get; set; }
        public decimal PortionYield { get; set; }

        public IEnumerable<RecipeItemDto> RecipeItems { get; set; }

        public string Url { get { return "recipe"; } }
    }
}
