/*
 * Ingredient list item read from JSON with the unit kept as the raw unit_type string; the ignored
 * UnitType property turns that string into IngredientUnitType only when it is read.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterIngredientListDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("unit_type")]
        public string UnitTypeString { get; set; }

        [JsonProperty("limit")]
        public decimal Limit { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonIgnore]
        public IngredientUnitType UnitType
        {
            // Exact, case-sensitive match on the five member names, e.g. "Liters" gives Liters
            // (2); "liters", null or any other text throws ArgumentException here, when the
            // property is read, not when the JSON is parsed.
            get
            {
                if (UnitTypeString == "Amount")
                    return IngredientUnitType.Amount;
                if (UnitTypeString == "Boxes")
                    return IngredientUnitType.Boxes;
                if (UnitTypeString == "Liters")
                    return IngredientUnitType.Liters;
                if (UnitTypeString == "Gramm")
                    return IngredientUnitType.Gramm;
                if (UnitTypeString == "KiloGramm")
                    return IngredientUnitType.KiloGramm;
                throw new ArgumentException("doesnt has such unittype");
            }
        }
    }
}
