/*
 * Holds the decimal Count of one ingredient in one warehouse, with creation and update times. The
 * route ends in /array although each instance is a single row.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredientWarehouseDto : IDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime LastUpdatedAt { get; set; }

        public decimal Count { get; set; }

        public int IngredientId { get; set; }

        public int WarehouseId { get; set; }
        public string Url => "ingredientWarehouse/array";

    }
}
