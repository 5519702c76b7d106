/*
 * Builds two reports for the shift of the signed-in user: a paged revenue summary per courier for
 * courier orders, and a paged list of dine-in, open dine-in and pickup orders with income totals.
 * Both methods begin with an Order predicate tied to the shift id read from the user. An optional
 * search term then narrows it, matched against the order number, client name, address and courier
 * name joined into one string. Counts, sums and the page each run as separate database queries
 * over the same filtered set, and pages are sorted newest first.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// NonAction keeps this public method out of action routing.
        /// </summary>
        [NonAction]
        public async Task<PaginationCourierObject<ReportCourierModel>> GetCouriersRevenues(ReportTableQuery query)
        {
            var shiftId = this.User.GetShiftId();

            Expression<Func<Order, bool>> condition = x => x.ShiftId == shiftId && x.OrderType == OrderType.Courier;

            if (!string.IsNullOrEmpty(query.Search))
            {
                // A missing client or courier adds an empty string to the joined text. Unlike
                // GetOrders, neither side is lowercased, so case handling is left to the database
                // comparison.
                condition = condition.And(x => (x.OrderNumber + (x.Client != null ? x.Client.FirstName + ' ' + x.Client.LastName : string.Empty) + x.Address + (x.Courier != null ? x.Courier.FirstName + ' ' + x.Courier.LastName : string.Empty)).Contains(query.Search));
            }

            var orders = this._uow.GetRepository<Order>().FindAll(condition);

            // Each group is one courier. For example, a courier with orders costing 10 and 15
            // gives Summary 25 and OrdersCount 2, and Order is whichever of the two has the later
            // CreatedAt.
            var summary = orders.GroupBy(x => x.Courier)
                .Select(grp => new
                {
                    grp.Key.Id,
                    Order = grp.OrderByDescending(e => e.CreatedAt).FirstOrDefault(),
                    Summary = grp.Sum(x => x.TotalCost),
                    OrdersCount = grp.Count()
                });

            // Address and CreatedAt come from the courier's latest order, so the later sort orders
            // couriers by their most recent order.
            var entities = summary.Select(x => new ReportCourierModel
            {
                CourierId = x.Id,
                Client = x.Order.Courier != null ? $"{x.Order.Courier.FirstName} {x.Order.Courier.LastName}" : null,
                OrdersCount = x.OrdersCount,
                Address = x.Order.Address,
                CreatedAt = x.Order.CreatedAt,
                Summary = x.Summary
            });

            // This counts groups, so Total is the number of couriers, not orders.
            var total = await summary.CountAsync();

            // Sorting happens before paging so that pages are stable, and nothing runs until
            // ToListAsync.
            var items = await entities.OrderByDescending(x => x.CreatedAt)
                .Page(query.Page, query.Size)
                .ToListAsync();

            return new PaginationCourierObject<ReportCourierModel>()
            {
                Total = total,
                Items = items
            };
        }

        [NonAction]
        public async Task<PaginationTableOrderObject<ReportTableOrderModel>> GetOrders(ReportTableQuery query)
        {
            var shiftId = this.User.GetShiftId();

            Expression<Func<Order, bool>> condition = x => x.ShiftId == shiftId && (x.OrderType == OrderType.DineInOpen
                || x.OrderType == OrderType.DineIn
                || x.OrderType == OrderType.Pickup);

            if (!string.IsNullOrEmpty(query.Search))
            {
                // Both sides are lowercased, so this search ignores case.
                condition = condition.And(x => (x.OrderNumber + (x.Client != null ? x.Client.FirstName + ' ' + x.Client.LastName : string.Empty) + x.Address + (x.Courier != null ? x.Courier.FirstName + ' ' + x.Courier.LastName : string.Empty)).ToLower().Contains(query.Search.ToLower()));
            }

            // This query feeds only the sums below, while the second, identical projection feeds
            // the page and the count.
            var ordersIQueryable = this._uow.GetRepository<Order>().FindAll(condition)
                .Select(x => new ReportTableOrderModel
                {
                    Id = x.Id,
                    OrderNumber = x.OrderNumber,
                    Client = x.Client != null ? $"{x.Client.FirstName} {x.Client.LastName}" : null,
                    ClientPhone = x.Client != null ? x.Client.Phone : null,
                    TableNumber = x.Table.Number,
                    Total = x.TotalCost,
                    CreatedAt = x.CreatedAt,
                    OrderType = x.OrderType.ToString(),
                    Courier = x.Courier != null ? $"{x.Courier.FirstName} {x.Courier.LastName}" : null
                });

            var ordersIQueryableCopy = this._uow.GetRepository<Order>().FindAll(condition)
                .Select(x => new ReportTableOrderModel
                {
                    Id = x.Id,
                    OrderNumber = x.OrderNumber,
                    Client = x.Client != null ? $"{x.Client.FirstName} {x.Client.LastName}" : null,
                    ClientPhone = x.Client != null ? x.Client.Phone : null,
                    TableNumber = x.Table.Number,
                    Total = x.TotalCost,
                    CreatedAt = x.CreatedAt,
                    OrderType = x.OrderType.ToString(),
                    Courier = x.Courier != null ? $"{x.Courier.FirstName} {x.Courier.LastName}" : null
                });

            var orders = await ordersIQueryableCopy
                .OrderByDescending(x => x.CreatedAt)
                .Page(query.Page, query.Size)
                .ToListAsync();

            // Total and the sums cover every filtered order, not just the page. A null
            // PaidByCredit or PaidByCash counts as 0.
            var result = new PaginationTableOrderObject<ReportTableOrderModel>()
            {
                Total = await ordersIQueryableCopy.CountAsync(),
                TotalIncome = await ordersIQueryable.SumAsync(x => x.Total),
                TotalByCredit = await ordersIQueryable.SumAsync(x => x.PaidByCredit ?? 0),
                TotalByCash = await ordersIQueryable.SumAsync(x => x.PaidByCash ?? 0),
                Items = orders
            };

            return result;
        }
    }
}
