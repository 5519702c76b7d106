/*
 * Binds a recipe header for one product together with its lines from recipe_items_objs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class RecipeResponse 
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        /// <summary>
        /// Non-nullable, so a missing created_at leaves default(DateTime).
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime Created { get; set; }
        [JsonProperty("product")]
        public int ProductId { get; set; }
        [JsonProperty("recipe_items_objs")]
        public IEnumerable<RecipeItemResponse> RecipeItems { get; set; }
    }
}
