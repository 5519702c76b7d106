/*
 * Turns grouped worker detail DTOs into numbered product rows with count, average price, total and
 * category, plus any modifiers to list under the dish; rows built here are never totals rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class WorkerDetailGroupedRowViewModel
    {
        public int Index { get; set; }

        public int ProductId { get; set; }

        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal AveragePrice { get; set; }
        public decimal Total { get; set; }
        public int CategoryId { get; set; }
        public string CategoryTitle { get; set; }

        // для модификаторов под основным блюдом
        public IEnumerable<Shared.Models.OrderItemModifierReportDto> Modifiers { get; set; }
        /// <summary>
        /// True only for a non-null list with at least one element; Any() reads no further than the
        /// first.
        /// </summary>
        public bool HasModifiers => Modifiers != null && Modifiers.Any(); // только через Any()

        public bool IsTotalRow { get; set; }

        public static IEnumerable<WorkerDetailGroupedRowViewModel> FromModels(
            IEnumerable<Shared.DTO.WorkerDetailGroupedDto> items)
        {
            // The mapping is lazy: the counter restarts at 1 on each enumeration, so two DTOs
            // always come out as Index 1 and 2, whatever was enumerated before.
            int index = 1;
            foreach (var d in items)
            {
                yield return new WorkerDetailGroupedRowViewModel
                {
                    Index = index++,
                    ProductId = d.ProductId,
                    ProductTitle = d.ProductTitle,
                    Count = d.Count,
                    AveragePrice = d.AveragePrice,
                    Total = d.Total,
                    CategoryId = d.CategoryId,
                    CategoryTitle = d.CategoryTitle,
                    Modifiers = d.Modifiers,
                    IsTotalRow = false
                };
            }
        }
    }
}
