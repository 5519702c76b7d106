/*
 * Stock ingredient with a title, codes, a unit type, an ingredient type, a stock limit and prices.
 * It links to warehouses, outcome items, categories, packings and an optional recipe, and carries
 * both a sync flag and a soft-delete flag.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class Ingredient : BaseEntity, INeedSync, IArticul, ISoftDelete
    {
        public string Title { get; set; }

        /// <summary>
        /// Paired with NotifyOutOfLimit below; the threshold is only stored here, and nothing in
        /// this class compares stock against it.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal MinRemainderLimit { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal MaxPrice { get; set; }

        /// <summary>
        /// Nullable, so an ingredient may have no unit type.
        /// </summary>
        public int? UnitTypeId { get; set; }
        public UnitType UnitType { get; set; }
        public string Icps { get; set; }
        public string BarCode { get; set; }
        public string PackageCode { get; set; }
        public IngredientType IngredientType { get; set; }

        public int ArticulId { get; set; }

        public bool NeedSync { get; set; }
        public bool NotifyOutOfLimit { get; set; }

        public bool UseScalesForInventory { get; set; }
        public List<IngredientWarehouse> IngredientWarehouses { get; set; }

        public ICollection<OrderOutComeItem> OrderOutComeItems { get; set; }
        public bool IsDeleted { get; set; }
        public ICollection<IngredientCategoryIngredient> IngredientCategoryIngredients { get; set; }
        public ICollection<IngredientPacking> IngredientPackings { get; set; }

        public Recipe Recipe { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal WeightPerUnitKg { get; set; }
        /// <summary>
        /// Stored value with five decimal places; this class does not recompute it from
        /// IngredientSelfPrice records.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal AverageSelfPrice { get; set; }
    }
}
