/*
 * Dated self-price of an ingredient, optionally tied to a warehouse and to a source record given
 * by ModelType and ModelId.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class IngredientSelfPrice : BaseEntity, INeedSync, IStoreRemove
    {
        /// <summary>
        /// Defaults to true, so every newly built record is flagged for sync without being set.
        /// </summary>
        public bool NeedSync { get; set; } = true;

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        public System.DateTime Date { get; set; }

        public IngredientSelfPriceModelType ModelType { get; set; }

        /// <summary>
        /// A plain id with no navigation; its meaning depends on ModelType.
        /// </summary>
        public int ModelId { get; set; }

        public int IngredientId { get; set; }

        public Ingredient Ingredient { get; set; }

        public int? WarehouseId { get; set; }

        public Warehouse Warehouse { get; set; }
    }
}
