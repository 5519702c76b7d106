/*
 * Describes a goods receipt: a header with dates, status, workers, provider and warehouse, an
 * optional DidoxDto, and a list of IncomeItemDto lines. Each line holds its ingredient, quantity,
 * price and optional MarkDto, and computes its own total and an over-price flag. Nothing in the
 * header sums the lines.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class IncomeDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; }
        public string Title { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// Nullable, so a receipt can carry no cancel time.
        /// </summary>
        public DateTime? CanceledAt { get; set; }
        public IncomeStatus IncomeStatus { get; set; }
        public int WorkerId { get; set; }
        public string AcceptedWorkerName { get; set; }
        public string CanceledWorkerName { get; set; }
        public int? ProviderId { get; set; }
        public string ProviderName { get; set; }
        public int WarehouseId { get; set; }
        public string Warehouse { get; set; }
        public DidoxDto Didox { get; set; }
        public IEnumerable<IncomeItemDto> IncomeItems { get; set; }
    }


    public class IncomeItemDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; }
        public decimal Quantity { get; set; }
        public IngredientDto Ingredient { get; set; }
        public int IngredientId { get; set; }
        public decimal Price { get; set; }
        public decimal MaxIngredientPrice { get; set; }
        public string PackagingTitle { get; set; }
        public int? PackagingId { get; set; }
        public decimal VatRate { get; set; }
        public MarkDto Mark { get; set; }
        /// <summary>
        /// Computed on each read; for example, Quantity 3 and Price 12.50 give 37.50.
        /// </summary>
        public decimal Total => Quantity * Price;
        /// <summary>
        /// A MaxIngredientPrice of zero or less counts as no cap. For example, cap 100 with Price
        /// 120 gives true, and cap 0 with any price gives false.
        /// </summary>
        public bool HasOverPricedItem => MaxIngredientPrice > decimal.Zero && MaxIngredientPrice < Price;
    }

    public class DidoxDto
    {
        public int Id { get; set; }
        public string DidoxId { get; set; }
        public string Name { get; set; }
        public bool HasMarking { get; set; }
    }

    public class MarkDto
    {
        public int ProductType { get; set; }
        public IEnumerable<string> Kiz { get; set; }
        public IEnumerable<string> Nomupak { get; set; }
    }
}
