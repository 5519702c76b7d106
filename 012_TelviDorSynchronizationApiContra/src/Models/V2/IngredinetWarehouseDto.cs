/*
 * Ingredient stock DTO implementing IDto with timestamps and a count; its properties carry no
 * JsonProperty attributes, and Url returns the same string every time.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredinetWarehouseDto:IDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set;}
        public DateTime LastUpdatedAt { get; set; }
        public decimal Count { get; set; }
        public int IngredientId { get; set; }
        public string Url => "ingredientwarehouse";
    }
}
