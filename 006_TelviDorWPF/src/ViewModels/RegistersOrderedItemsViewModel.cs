/*
 * Turns two kinds of report model, per-order product lines and canceled items, into flat row
 * objects for display, with one row for each input item. Each row class copies its model's fields
 * one-to-one in a static FromModels method. Each also adds HasModifiers, so modifier details can
 * be shown only when there are any.
 */
using TelviDor.Domain.Entities;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WPF.Localization;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// One row of the per-order product report: a product line's count, price, total and self
    /// price, together with its order's number, type and creation time and the worker name.
    /// </summary>
    public class OrderItemPerOrderRowViewModel
    {
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal SelfPrice { get; set; }
        public DateTime Created { get; set; }
        public string OrderNumber { get; set; }
        public OrderType OrderType { get; set; }
        public string WorkerName { get; set; }
        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
        /// <summary>
        /// False for both a null and an empty Modifiers. Any enumerates the collection, so if
        /// Modifiers is a deferred query it runs again on each read.
        /// </summary>
        public bool HasModifiers => Modifiers != null && Modifiers.Any();

        /// <summary>
        /// Built with yield return, so no rows exist until the result is enumerated, and each
        /// enumeration walks items again and creates new row objects. A null items argument fails
        /// only at that first enumeration, not at this call.
        /// </summary>
        public static IEnumerable<OrderItemPerOrderRowViewModel> FromModels(IEnumerable<ProductPerOrderReportModel> items)
        {
            foreach (var item in items)
            {
                yield return new OrderItemPerOrderRowViewModel
                {
                    ProductId = item.ProductId,
                    ProductTitle = item.ProductTitle,
                    Count = item.Count,
                    Price = item.Price,
                    Total = item.Total,
                    SelfPrice = item.SelfPrice,
                    Created = item.Created,
                    OrderNumber = item.OrderNumber,
                    OrderType = item.OrderType,
                    WorkerName = item.WorkerName,
                    Modifiers = item.Modifiers
                };
            }
        }
    }

    /// <summary>
    /// One row of the canceled-items report, holding the table, order, product, amounts, reason,
    /// comment, write-off flag and three worker names exactly as the report model gives them.
    /// </summary>
    public class CanceledItemRowViewModel
    {
        public string TableTitle { get; set; }
        public DateTime Date { get; set; }
        public int OrderId { get; set; }
        public decimal Count { get; set; }
        public decimal ProductPrice { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Total { get; set; }
        public string WorkerName { get; set; }
        public string WorkerNameCreatedOrder { get; set; }
        public string WorkerNameClosedOrder { get; set; }
        public OrderType OrderType { get; set; }
        public string Comment { get; set; }
        public string ReasonName { get; set; }
        public bool WithWriteoff { get; set; }
        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
        public bool HasModifiers => Modifiers != null && Modifiers.Any();

        /// <summary>
        /// Uses the same lazy, one-to-one mapping as the per-order rows. Total is taken from the
        /// model as is and is never recomputed from Count and ProductPrice.
        /// </summary>
        public static IEnumerable<CanceledItemRowViewModel> FromModels(IEnumerable<CanceledItemReportModel> items)
        {
            foreach (var item in items)
            {
                yield return new CanceledItemRowViewModel
                {
                    TableTitle = item.TableTitle,
                    Date = item.Date,
                    OrderId = item.OrderId,
                    Count = item.Count,
                    ProductPrice = item.ProductPrice,
                    ProductId = item.ProductId,
                    ProductTitle = item.ProductTitle,
                    Total = item.Total,
                    WorkerName = item.WorkerName,
                    WorkerNameCreatedOrder = item.WorkerNameCreatedOrder,
                    WorkerNameClosedOrder = item.WorkerNameClosedOrder,
                    OrderType = item.OrderType,
                    Comment = item.Comment,
                    ReasonName = item.ReasonName,
                    WithWriteoff = item.WithWriteoff,
                    Modifiers = item.Modifiers
                };
            }
        }
    }
}
