/*
 * Carries stock data for ingredient self-cost work: an income document with its items for one
 * warehouse, a consumption record with its self price, and a key that pairs ingredient and
 * warehouse ids. IngredientWarehouseKey overrides Equals and GetHashCode, so two keys holding the
 * same pair count as one entry in hash-based collections.
 */
using TelviDor.Domain.Enumerations;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class IngredientIncome
    {
        /// <summary>
        /// Starts with an empty item list, so the items can be added to without a null check.
        /// </summary>
        public IngredientIncome(int id, DateTime createdAt, int warehouseId, IngredientSelfPriceModelType ingredientSelfPriceModelType)
        {
            Id = id;
            CreatedAt = createdAt;
            WarehouseId = warehouseId;
            ModelType = ingredientSelfPriceModelType;
            IngredientIncomeItems = new List<IngredientIncomeItem>();
        }

        /// <summary>
        /// Runs the four-argument constructor first, then replaces the empty list with the one
        /// passed in; passing null leaves IngredientIncomeItems null.
        /// </summary>
        public IngredientIncome(int id, DateTime createdAt, int warehouseId, IngredientSelfPriceModelType ingredientSelfPriceModelType, List<IngredientIncomeItem> ingredientIncomeItems):this(id, createdAt, warehouseId, ingredientSelfPriceModelType)
        {
            IngredientIncomeItems = ingredientIncomeItems;
        }

        public DateTime CreatedAt { get; set; }

        public int Id { get; set; }

        public int WarehouseId { get; set; }

        public List<IngredientIncomeItem> IngredientIncomeItems { get; set; }

        public IngredientSelfPriceModelType ModelType { get; set; }
    }

    public class IngredientIncomeItem
    {
        /// <summary>
        /// Lets an item be built with an object initializer; all values start at zero.
        /// </summary>
        public IngredientIncomeItem() { }

        public IngredientIncomeItem(int id, decimal count, int ingredientId, decimal price)
        {
            Id = id;
            Count = count;
            IngredientId = ingredientId;
            Price = price;
        }

        public int Id { get; set; }

        public decimal Count { get; set; }

        public int IngredientId { get; set; }

        public decimal Price { get; set; }
    }

    public class IngredientConsumption
    {
        public IngredientConsumption(int ingredientId, int warehouseId, decimal quantity, decimal selfPrice)
        {
            IngredientId = ingredientId;
            WarehouseId = warehouseId;
            Quantity = quantity;
            SelfPrice = selfPrice;
        }

        public int IngredientId { get; set; }

        public int WarehouseId { get; set; }

        public decimal Quantity { get; set; }

        public decimal SelfPrice { get; set; }
    }

    public class IngredientWarehouseKey
    {

        public IngredientWarehouseKey(int ingredientId, int warehouseId)
        {
            IngredientId = ingredientId;
            WarehouseId = warehouseId;
        }

        public int IngredientId { get; set; }

        public int WarehouseId { get; set; }

        /// <summary>
        /// Uses XOR of the two ids. Equal keys always hash the same, but different pairs can
        /// collide: (1,2) and (2,1) both give 3, and (5,5) gives 0. Equals then tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return IngredientId ^ WarehouseId;
        }

        /// <summary>
        /// Uses value equality on both ids. Any non-key object, including null, gives false. Both
        /// properties are settable, so a key must stay unchanged while it sits in a dictionary or
        /// hash set, or lookups with it will miss.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is IngredientWarehouseKey k))
                return false;
            return (k.IngredientId == IngredientId) && (k.WarehouseId == WarehouseId);
        }
    }
}
