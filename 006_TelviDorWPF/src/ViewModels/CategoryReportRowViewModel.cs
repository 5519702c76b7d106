/*
 * Turns grouped product report models into numbered display rows for a category report, copying
 * each figure unchanged. Each row has a flag marking a totals row and a list of modifiers that can
 * be shown under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Shared.Models;     // ProductPerOrderGroupedReportModel, OrderItemModifierReportDto
using TelviDor.Shared.DTO;

namespace TelviDor.WPF.ViewModels
{
    public class CategoryReportRowViewModel
    {
        // нумерация строк
        public int Index { get; set; }

        // данные продукта
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal SelfPrice { get; set; }
        public decimal Profit { get; set; }
        public decimal ReturnQty { get; set; }
        public decimal ReturnAmount { get; set; }

        // модификаторы для расширенной строки (должны быть IEnumerable<OrderItemModifierReportDto>)
        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
        /// <summary>
        /// True only when a modifier list is present and has at least one entry; Any() stops at the
        /// first element instead of counting them all.
        /// </summary>
        public bool HasModifiers => Modifiers != null && Modifiers.Any(); // только через Any()

        public bool IsTotalRow { get; set; }

        // маппинг из модели → во вьюмодель
        public static IEnumerable<CategoryReportRowViewModel> FromModels(
            IEnumerable<ProductPerOrderGroupedReportModel> items)
        {
            // The mapping is lazy, so numbering restarts at 1 and the rows are rebuilt on every
            // enumeration; three models always come out as Index 1, 2 and 3.
            int index = 1;
            foreach (var d in items)
            {
                // Modifiers takes the model's own sequence reference, and IsTotalRow is always
                // false for rows built here.
                yield return new CategoryReportRowViewModel
                {
                    Index = index++,
                    ProductId = d.ProductId,
                    ProductTitle = d.ProductTitle,
                    Count = d.Count,
                    Price = d.Price,
                    Total = d.Total,
                    SelfPrice = d.SelfPrice,
                    Profit = d.Profit,
                    ReturnQty = d.ReturnQty,
                    ReturnAmount = d.ReturnAmount,
                    Modifiers = d.Modifiers,
                    IsTotalRow = false
                };
            }
        }
    }
}
