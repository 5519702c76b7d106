/*
 * Turns worker report detail models into numbered rows by copying each field and adding a running
 * index that starts at 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;

namespace TelviDor.WPF.ViewModels
{
    public class WorkerDetailRowViewModel
    {
        public int Index { get; set; }
        public string ProductTitle { get; set; } = null!;
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal GaveTotal { get; set; }
        public decimal WorkerPercent { get; set; }
        public DateTime Date { get; set; }
        public OrderType OrderType { get; set; }
        public IEnumerable<OrderItemModifierReportDto>? Modifiers { get; set; }

        /// <summary>
        /// Returns false both when Modifiers is null and when it is empty.
        /// </summary>
        public bool HasModifiers => Modifiers != null && Modifiers.Any();

        /// <summary>
        /// This is a lazy iterator, so rows are built as the result is enumerated. Each new
        /// enumeration reads items again and restarts the index at 1, giving the first item 1 and
        /// the third item 3.
        /// </summary>
        public static IEnumerable<WorkerDetailRowViewModel> FromModels(IEnumerable<WorkerReportDetailModel> items)
        {
            var index = 1;

            foreach (var item in items)
            {
                yield return new WorkerDetailRowViewModel
                {
                    Index = index++,
                    ProductTitle = item.ProductTitle,
                    Count = item.Count,
                    Price = item.Price,
                    Total = item.Total,
                    GaveTotal = item.GaveTotal,
                    WorkerPercent = item.WorkerPercent,
                    Date = item.Date,
                    OrderType = item.OrderType,
                    Modifiers = item.Modifiers
                };
            }
        }
    }
}
