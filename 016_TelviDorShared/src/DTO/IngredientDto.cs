/*
 * Ingredient view with per-warehouse remainders and self prices, packages, categories and recipe
 * flags. GetSelfPrice and GetRemainder look up one warehouse in Warehouses. GetAverageSelfPrice
 * averages the warehouses that have a self price, and SelfPriceToDisplay chooses between that
 * average and StoredAverageSelfPrice. Each lookup returns zero when Warehouses is null or holds no
 * match.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.DTO
{
    public class IngredientDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public UnitType UnitType { get; set; }
        public int? UnitTypeId { get; set; }
        public string Icps { get; set; }
        public string Barcode { get; set; }
        public string PackageCode { get; set; }
        public decimal Limit { get; set; }
        public bool Notify { get; set; }
        public bool AnySelfPrice { get; set; }
        public bool UseScalesForInventory { get; set; }
        public decimal WeightPerUnitKg { get; set; }
        public decimal RecipeWeight { get; set; }
        public decimal StoredAverageSelfPrice { get; set; }
        public decimal MaxPrice { get; set; }
        public DateTime? LastIncomedAt { get; set; }
        public IngredientType IngredientType { get; set; }
        public WriteOffMethod WriteOffMethod { get; set; }
        public EntityRecipeDto Recipe { get; set; }
        public IEnumerable<IngredientWarehouseDto> Warehouses { get; set; }
        public IEnumerable<IngredientCategory> Categories { get; set; }
        public bool HasRecipeAndAnyItems { get; set; }
        public bool HaveMoreThanOneRecipe { get; set; }
        /// <summary>
        /// True when the stored average is zero or more and AnySelfPrice is false.
        /// </summary>
        public bool HasSelfPriceAndNoneIngredientSelfPrice => StoredAverageSelfPrice >= decimal.Zero && !AnySelfPrice;
        /// <summary>
        /// For example, stored 0 with AnySelfPrice false shows 0 from the stored value. With
        /// AnySelfPrice true, it falls through to GetAverageSelfPrice.
        /// </summary>
        public decimal SelfPriceToDisplay => HasSelfPriceAndNoneIngredientSelfPrice ? StoredAverageSelfPrice : GetAverageSelfPrice();
        public IEnumerable<IngredientPackageDto> Packages { get; set; }

        public decimal GetSelfPrice(int warehouseId)
        {
            if (Warehouses == null)
                return decimal.Zero;

            // If warehouse ids repeat, First returns the earliest matching entry.
            if (!Warehouses.Any(t => t.WarehouseId == warehouseId))
                return decimal.Zero;

            return Warehouses.First(t => t.WarehouseId == warehouseId).SelfPrice;
        }

        public decimal GetRemainder(int warehouseId)
        {
            if (Warehouses == null)
                return decimal.Zero;

            if (!Warehouses.Any(t => t.WarehouseId == warehouseId))
                return decimal.Zero;

            return Warehouses.First(t => t.WarehouseId == warehouseId).Remainder;
        }

        public decimal GetAverageSelfPrice()
        {
            // Entries with HasSelfPrice false are ignored even if their SelfPrice is set. This
            // guard also keeps Average from throwing on an empty sequence.
            if (Warehouses == null || !Warehouses.Any(t => t.HasSelfPrice))
                return decimal.Zero;

            // For example, flagged prices 10 and 20 plus an unflagged 50 average to 15.
            return Warehouses.
                Where(t => t.HasSelfPrice).
                Average(t => t.SelfPrice);
        }

        public string TitleAndUnitType => (Title + " " + UnitType?.Title);
        /// <summary>
        /// Set for any ingredient type other than Needs that lacks a recipe with items.
        /// </summary>
        public bool WarningRecipe => !HasRecipeAndAnyItems && IngredientType != IngredientType.Needs;
        public bool DangerRecipe => HaveMoreThanOneRecipe;
    }
}
