/*
 * Ingredient fields sent in a request, plus its categories, recipe items, packages and recipe.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Entities;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class IngredientRequestDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Barcode { get; set; }
        public string Icps { get; set; }
        public string PackageCode { get; set; }
        /// <summary>
        /// Nullable, so an ingredient may be sent without a unit type.
        /// </summary>
        public int? UnitTypeId { get; set; }
        public decimal Limit { get; set; }
        public decimal MaxPrice { get; set; }
        public decimal WeightPerUnitKg { get; set; }
        public bool Notify { get; set; }
        public bool UseScalesForInventory { get; set; }
        public IngredientType IngredientType { get; set; }
        public IEnumerable<IngredientCategory> Categories { get; set; }
        /// <summary>
        /// Each item carries its own IsDeleted flag, so removed lines travel alongside the kept
        /// ones.
        /// </summary>
        public IEnumerable<IngredientRecipeItemDto> Items { get; set; }
        public IEnumerable<IngredientPackageDto> Packages { get; set; }
        /// <summary>
        /// Package ids kept apart from the Packages collection.
        /// </summary>
        public List<int> DeletedPackages { get; set; }
        public EntityRecipeDto Recipe { get; set; }
    }
}
