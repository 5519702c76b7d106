/*
 * Describes one ingredient with stock, pricing, barcode and classification fields. Its route
 * string matches the value EntityToUrl maps for the Ingredient entity.
 */
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredeintDto: IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Nullable, so an ingredient may be sent with no unit type.
        /// </summary>
        public int? UnitTypeId { get; set; }
        public bool IsDeleted { get; set; }
        public bool UseScalesForInventory { get; set; }
        public decimal MinRemainderLimit { get; set; }
        public decimal MaxPrice { get; set; }
        public decimal WeightPerUnitKg { get; set; }
        public decimal AverageSelfPrice { get; set; }
        public string Icps { get; set; }
        public string Barcode { get; set; }
        public string PackageCode { get; set; }
        /// <summary>
        /// Categories are sent as a plain list of ids rather than nested objects, and the list may
        /// be null or empty.
        /// </summary>
        public IEnumerable<int> CategoriesId { get; set; }
        public IngredientType IngredientType { get; set; }
        public string Url => "ingredient";
    }
}
