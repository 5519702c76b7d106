/*
 * Ingredient report shapes: detail rows with a unit, optional order ids, a date, a quantity, the
 * order type and a call-center flag, and per-ingredient totals with count and loss count.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    /// <summary>
    /// OrderType and IsCallCenter satisfy IHaveOrderTypeAndCallCenter.
    /// </summary>
    public class ReportIngredientDetailModel : IHaveOrderTypeAndCallCenter
    {
        public UnitType UnitType { get; set; }

        public int? OrderId { get; set; }
        public int? WorkerPersonalOrderId { get; set; }
        public DateTime Created { get; set; }
        public decimal Count { get; set; }
        public OrderType OrderType { get; set; }
        public bool IsCallCenter { get; set; }
    }
    public class ReportIngredient
    {
        public UnitType UnitType { get; set; }
        public int IngredientId { get; set; }
        public string Title { get; set; }
        public decimal Count { get; set; }
        public decimal LossCount { get; set; }
    }
}
