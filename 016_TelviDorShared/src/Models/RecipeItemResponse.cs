/*
 * Binds one recipe line that links a recipe and an ingredient with consume, loss and total counts.
 * LossUnitType parses the raw loss_unit_type text on every read.
 */
using System;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class RecipeItemResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("consume_count")]
        public double ConsumeCount { get; set; }
        [JsonProperty("loss_count")]
        public double LossCount { get; set; }
        [JsonProperty("loss_unit_type")]
        public string LossUnitTypeString { get; set; }

        [JsonIgnore]
        public LossUnitType LossUnitType
        {
            // Blank text defaults to Amount. Only the exact lower-case texts percent and amount
            // are accepted; anything else, for example Percent, throws ArgumentException for
            // whoever reads the property. JsonIgnore keeps serialization from reading it and
            // triggering that exception.
            get
            {
                if (string.IsNullOrWhiteSpace(LossUnitTypeString))
                {
                    return LossUnitType.Amount;
                }

                if (LossUnitTypeString == "percent")
                {
                    return LossUnitType.Percent;
                }

                if (LossUnitTypeString == "amount")
                {
                    return LossUnitType.Amount;
                }

                throw new ArgumentException("doesnt exist such lossunitType " + LossUnitTypeString);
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
