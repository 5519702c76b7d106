/*
 * Defines the ingredient unit enum and an ingredient payload that sends its unit as text: UnitType
 * itself is left out of JSON, and the getter-only UnitTypeString supplies the unit_type key.
 */
using System;
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public enum IngredientUnitType
    {
        Amount = 0,
        Boxes = 1,
        Liters = 2,
        Gramm = 3,
        KiloGramm = 4
    }


    public class CallCenterIngredientDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Excluded from JSON; its value leaves the object only through UnitTypeString.
        /// </summary>
        [JsonIgnore]
        public IngredientUnitType UnitType { get; set; }

        [JsonProperty("unit_type")]
        public string UnitTypeString
        {
            // Maps each named member to its own name, e.g. Gramm (3) becomes "Gramm"; any other
            // integer cast to IngredientUnitType throws ArgumentException, which aborts
            // serialization of the whole object.
            get
            {
                if (UnitType == IngredientUnitType.Amount)
                    return "Amount";
                if (UnitType == IngredientUnitType.Boxes)
                    return "Boxes";
                if (UnitType == IngredientUnitType.Liters)
                    return "Liters";
                if (UnitType == IngredientUnitType.Gramm)
                    return "Gramm";
                if (UnitType == IngredientUnitType.KiloGramm)
                    return "KiloGramm";
                throw new ArgumentException("doesnt has such unittype");
            }
        }

        [JsonProperty("limit")]
        public decimal Limit { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }

    }
}
