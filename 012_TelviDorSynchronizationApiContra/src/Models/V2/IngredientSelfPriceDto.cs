/*
 * Records one ingredient cost price at a date and warehouse, tied to a source record by the
 * ModelType and ModelId int pair. Its route equals EntityToUrl's value for IngredientSelfPrice.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredientSelfPriceDto : IDto
    {
        public int Id { get; set; }
        public decimal Price { get; set; }
        public DateTime Date { get; set; }
        public int ModelType { get; set; }
        public int ModelId { get; set; }
        public int IngredientId { get; set; }
        public int WarehouseId { get; set; }

        public string Url => "IngredientSelfPrice";
    }
}
