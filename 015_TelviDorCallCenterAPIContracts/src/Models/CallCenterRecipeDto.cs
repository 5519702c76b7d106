/*
 * Recipe payload tying a product id to its recipe items, read from recipe_items_objs, with the
 * creation time under created_at.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterRecipeDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("created_at")]
        public DateTime Created { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("recipe_items_objs")]
        public IEnumerable<CallCenterRecipeItemDto> RecipeItems { get; set; }
    }
}
