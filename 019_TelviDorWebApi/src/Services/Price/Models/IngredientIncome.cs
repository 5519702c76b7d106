/*
 * Converts an IncomeDto into a pricing-side IngredientIncome that keeps the income's id and
 * creation time, with one IngredientIncomeItem per DTO item holding its id, count, ingredient id
 * and price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Services.Price.Models
{
    public class IngredientIncome
    {
        public DateTime CreatedAt { get; set; }
        public int Id { get; set; }
        public List<IngredientIncomeItem> IngredientIncomeItems { get; set; }

        public static IngredientIncome ToIngredientIncome(IncomeDto incomeDto)
        {
            return new IngredientIncome
            {
                Id = incomeDto.Id,
                CreatedAt = incomeDto.Created,
                IngredientIncomeItems = incomeDto.IncomeItems == null
                    ? Enumerable.Empty<IngredientIncomeItem>().ToList()
                    : incomeDto.IncomeItems.Select(item => new IngredientIncomeItem(item.Id, item.Count, item.IngredientId, item.Price)).ToList()
            };
        }
    }
    public class IngredientIncomeItem
    {
        /// <summary>
        /// Values are copied one to one from the DTO item with no validation, so a zero or negative
        /// count or price passes through unchanged.
        /// </summary>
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
}
