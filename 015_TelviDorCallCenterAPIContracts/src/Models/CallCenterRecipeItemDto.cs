/*
 * Defines the recipe loss unit enum and a recipe item payload with consume, loss and total counts
 * plus recipe and ingredient ids; the loss unit travels as a lowercase string and becomes an enum
 * only on read.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public enum RecipeLossUnitType
    {
        Amount = 0,
        Percent = 1,
    }
    public class CallCenterRecipeItemDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("consume_count")]
        public double ConsumeCount { get; set; }
        [JsonProperty("loss_count")]
        public double LossCount { get; set; }
        /// <summary>
        /// Raw text from loss_unit_type; LossUnitType interprets it.
        /// </summary>
        [JsonProperty("loss_unit_type")]
        public string LossUnitTypeString { get; set; }
        [JsonIgnore]
        public RecipeLossUnitType LossUnitType
        {
            // Null, empty or whitespace text defaults to Amount; otherwise only exact lowercase
            // "percent" or "amount" match, unlike the capitalized ingredient unit names, so
            // "Percent" throws an ArgumentException whose message includes the text.
            get
            {
                if (string.IsNullOrWhiteSpace(LossUnitTypeString))
                    return RecipeLossUnitType.Amount;

                if (LossUnitTypeString== "percent")
                    return RecipeLossUnitType.Percent;

                  if(LossUnitTypeString== "amount")
                    return RecipeLossUnitType.Amount;
                throw new ArgumentException("doesnt exist such lossunitType "+ LossUnitTypeString);
            }
        }
        [JsonProperty("total_count")]
        public double TotalCount { get; set; }
        [JsonProperty("recipe")]
        public int RecipeId { get; set; }
        [JsonProperty("ingredient")]
        public int IngredientId { get; set; }
    }
}
