/*
 * Stock record that ties an ingredient to an optional warehouse, with a quantity, created and
 * last-updated times and a NeedSync flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class IngredientWarehouse : BaseEntity, INeedSync, ISyncable
    {
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// decimal(16, 5) allows 11 integer digits and 5 decimal places.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")] public decimal Count { get; set; }

        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }
        public bool NeedSync { get; set; }
        public int? WarehouseId { get; set; }
        public Warehouse Warehouse { get; set; }
    }
}
