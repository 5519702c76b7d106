/*
 * Recipe that may belong to a product or to an ingredient, since both ids are nullable, and owns a
 * collection of RecipeItem lines. It also holds the total and portion yields and the write-off
 * method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class Recipe : BaseEntity, IArticul, INeedSync, ISyncable, IEntityRecipe, IStoreRemove
    {
        public DateTime Created { get; set; }
        public int? ProductId { get; set; }
        public Product Product { get; set; }
        public int? IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }
        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }
        /// <summary>
        /// decimal(10, 5) leaves five integer digits, so yields above 99999.99999 do not fit the
        /// column.
        /// </summary>
        [Column(TypeName = "decimal(10, 5)")] public decimal TotalYield { get; set; }
        [Column(TypeName = "decimal(10, 5)")] public decimal PortionYield { get; set; }
        public WriteOffMethod WriteOffMethod { get; set; }
        public ICollection<RecipeItem> RecipeItems { get; set; }
    }
}
