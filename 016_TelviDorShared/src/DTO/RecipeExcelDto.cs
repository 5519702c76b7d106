/*
 * Recipe data shaped for Excel: an entity with a portion yield and a product flag, and its
 * ingredient lines.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class RecipeExcelDto
    {
        public int Id { get; set; }
        public string EntityName { get; set; }
        public int EntityId { get; set; }
        public decimal PortionYield { get; set; }
        public bool IsProduct { get; set; }
        public IEnumerable<RecipeExcelItemDto> Items { get; set; }
    }

    public class RecipeExcelItemDto
    {
        public int Id { get; set; }
        public int IngredientId { get; set; }
        public string Title { get; set; }
        public string UnitType { get; set; }
        /// <summary>
        /// Gross, gross in unit type, net and yield are separate stored values, and none is derived
        /// from another here.
        /// </summary>
        public decimal Gross { get; set; }
        public decimal GrossUnitType { get; set; }
        public decimal Net { get; set; }
        public decimal Yield { get; set; }
        public bool HasOwnRecipe { get; set; }
    }
}
