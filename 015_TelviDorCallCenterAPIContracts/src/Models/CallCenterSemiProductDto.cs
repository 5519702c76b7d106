/*
 * Semi-product payload with a title, a deletion flag and a unit carried as the unit_type string;
 * the ignored UnitType property turns that string into IngredientUnitType on read, using the same
 * names as ingredients.
 */
using System;
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterSemiProductDto
    {
        /// <summary>
        /// Mapped to the JSON key Id with a capital I.
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("unit_type")]
        public string UnitTypeString { get; set; }

        [JsonIgnore]
        public IngredientUnitType UnitType
        {
            // Case-sensitive match on the five unit names, e.g. "KiloGramm" gives KiloGramm (4);
            // any other value, null included, throws ArgumentException when this property is read.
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

        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
    }
}
