/*
 * Recipe header with an optional product or ingredient reference and its items.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class RecipeDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Both ids are nullable, so either may be absent.
        /// </summary>
        public int? ProductId { get; set; }

        public int? IngredientId { get; set; }

        public ProductDisplayDto Product { get; set; }

        public ICollection<RecipeItemDto> RecipeItems { get; set; }
    }
}
