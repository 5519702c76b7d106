/*
 * Maps order item report DTOs to display rows, summing modifier prices into a per-unit surcharge
 * that the computed Total uses. Each modifier becomes its own view model with the parent item's
 * removed, take-away and service-percentage flags, so a modifier line shows the same state as its
 * dish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Shared.Models; // OrderItemReportDto

namespace TelviDor.WPF.ViewModels
{
    public class OrderItemReportRowViewModel
    {
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal ModifierTotal { get; set; }
        /// <summary>
        /// Modifiers are charged per unit: Count 2, Price 100 and one modifier with Price 10 and
        /// Amount 3 give ModifierTotal 30 and Total 2 × 130 = 260. It is computed on each read, so
        /// changing Count or Price changes it.
        /// </summary>
        public decimal Total => Count * (Price + ModifierTotal);
        public decimal SelfPrice { get; set; }
        public DateTime Created { get; set; }
        public int GuestIdentity { get; set; }
        public string WorkerFIO { get; set; }
        public bool IsRemoved { get; set; }
        public bool IsTakeAway { get; set; }
        public bool UsedInServicePercentage { get; set; }
        public CancelReasonInOrderDto CancelReason { get; set; }
        public OrderTerminalDto LastUpdatedFromTerminal { get; set; }

        public IEnumerable<OrderItemModifierReportViewModel> Modifiers { get; set; }
        public bool HasModifiers => Modifiers != null && Modifiers.Any(); // только через Any()

        public static IEnumerable<OrderItemReportRowViewModel> FromDtos(IEnumerable<OrderItemReportDto> orderItems)
        {
            foreach (var item in orderItems)
            {
                // ModifierTotal uses Price × Amount for each modifier rather than the modifier's
                // own Total, and is 0 when the item has no modifier list. In that case Modifiers
                // stays null; otherwise it is a lazy Select, so its view models are created anew
                // on each enumeration.
                yield return new OrderItemReportRowViewModel
                {
                    ProductTitle = item.ProductTitle,
                    Count = item.Count,
                    Price = item.Price,
                    ModifierTotal = item.Modifiers?.Sum(t => t.Price * t.Amount) ?? 0m,
                    SelfPrice = item.SelfPrice,
                    Created = item.Created,
                    GuestIdentity = item.GuestIdentity,
                    WorkerFIO = item.WorkerFIO,
                    IsRemoved = item.IsRemoved,
                    IsTakeAway = item.IsTakeAway,
                    UsedInServicePercentage = item.UsedInServicePercentage,
                    CancelReason = item.CancelReason,
                    LastUpdatedFromTerminal = item.LastUpdatedFromTerminal,
                    Modifiers = item.Modifiers?.Select(m => new OrderItemModifierReportViewModel
                    {
                        Amount = m.Amount,
                        Total = m.Total,
                        IsRemoved = item.IsRemoved,
                        IsTakeAway = item.IsTakeAway,
                        ModifierId = m.ModifierId,
                        Price = m.Price,
                        Title = m.Title,
                        UsedInServicePercentage = item.UsedInServicePercentage,
                    })
                };
            }
        }
    }
}
