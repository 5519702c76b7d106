using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Models.ReportModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
#pragma warning disable 1591
    public partial class ReportController : BaseController
    {
        [Route("early_sales")] 
        public async Task<IEnumerable<ReportProductsByDayOfWeek>> GetProductsSoldInPeriodReport(
            DateTime fromDate, int categoryId, DayOfWeek dayOfWeek)
        {
            var dayOfWeekInt = (int) dayOfWeek;
            // The date filter uses the order's creation date, but the weekday and hour come from
            // the order item's own Created time. An item added to an order on a later day is
            // therefore bucketed by the item's time.
            var temp = await _dbContext.OrderItems.Where(x => !x.Order.IsCanceled &&
                                                              x.Order.Created.Date >= fromDate.Date &&
                                                              x.Product.ProductCategoryId == categoryId &&
                                                              (int) x.Created.DayOfWeek == dayOfWeekInt)
                .GroupBy(x => new
                {
                    x.Created.Hour,
                    x.ProductId,
                    x.Product.Title,
                }).Select(x => new
                {
                    x.Key.Hour,
                    x.Key.Title,
                    x.Key.ProductId,
                    AverageOrderedCount = x.Average(f => f.Count),
                    SoldCount = x.Sum(x => x.Count),
                    OrderItemsCount = x.Count()
                })
                .ToListAsync(); 

            var result = new List<ReportProductsByDayOfWeek>();
            for (var i = 0; i < temp.Count; i++)
            {
                var item = temp[i];
                var nextHour = item.Hour+1;
                var nextMinute = 0;

                // The hour after 23 would give TimeSpan 24:00, so the last bucket's upper bound is
                // capped at 23:59. For example, Hour 22 gives 22:00–23:00, and Hour 23 gives
                // 23:00–23:59.
                if (nextHour == 24)
                {
                    nextHour = 23;
                    nextMinute = 59;
                }

                result.Add(new ReportProductsByDayOfWeek()
                {
                    AverageSoldQuantity = item.AverageOrderedCount,
                    FromHour = TimeSpan.FromHours(item.Hour),
                    ToHour = TimeSpan.FromHours(nextHour).Add(TimeSpan.FromMinutes(nextMinute)),
                    ProductId = item.ProductId,
                    ProductTitle = item.Title,
                    SoldCount = item.SoldCount,
                    OrderItemsCount = item.OrderItemsCount,
                });
            }

            // Rows are grouped by hour and product, so the same product appears once per hour it
            // sold. Sorting by title keeps those rows together, and their hour order is not fixed.
            return result.OrderBy(x => x.ProductTitle);
        }

#if false // other version (ReportModifierGroupItemModel/ModifierGroupReportItems not in this program); no client calls these routes
        [Route("report/modifierGroups")]
        public async Task<PaginationPreOrderObject<ReportModifierGroupItemModel>> GetModifierGroups(
            DateTime from, DateTime to, int currentPage, int pageSize
        )
        {
            // Both bounds become whole days: to moves to midnight after the chosen end date, so
            // orders on that last day are included. Because the filter uses <=, an order stamped
            // exactly at that next midnight is also counted.
            to = to.Date.AddDays(1);
            from = from.Date;

            var query = _dbContext.ModifierGroupItems
                .Where(x => !x.Order.IsCanceled &&
                            x.Order.Created >= from &&
                            x.Order.Created <= to)
                .GroupBy(x => x.ModifierGroup)
                .Select(x => new ReportModifierGroupItemModel()
                {
                    TotalModificationQuantity = x.Sum(x => x.OrderItemModification.Quantity),
                    ModifierTitle = x.Key.Title,
                    ModifierId = x.Key.Id,
                    CreatorId = x.Key.CreatorId,
                    UpdatorId = x.Key.UpdatorId,
                });


            // The count is taken from the grouped query, so it gives the number of modifier
            // groups, which is what the page total needs, rather than the number of items.
            var count = await query.CountAsync();
            var reports = await query
                .OrderByDescending(x => x.ModifierTitle)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            return new PaginationPreOrderObject<ReportModifierGroupItemModel>(
                reports,
                count,
                pageSize,
                currentPage);
        }

        [Route("report/modifierGroup")]
        public async Task<List<ReportModifierGroupItemModel>> GetModifierGroup(
            DateTime from, DateTime to, int modifierId)
        {
            to = to.Date.AddDays(1); // one day ahead
            from = from.Date;

            var query = _dbContext.ModifierGroupItems
                .Where(x => !x.Order.IsCanceled &&
                            x.Order.Created >= from &&
                            x.Order.Created <= to &&
                            x.ModifierGroupId == modifierId)
                .GroupBy(x => x.OrderItemModification.Modifier)
                .Select(x => new ReportModifierGroupItemModel()
                {
                    TotalModificationQuantity = x.Sum(x => x.OrderItemModification.Quantity),
                    ModifierTitle = x.Key.Title,
                    ModifierId = x.Key.Id,
                    CreatorId = x.Key.CreatorId,
                    UpdatorId = x.Key.UpdatorId,
                });

            var reports = await query
                .OrderBy(x => x.ModifierTitle)
                .ToListAsync();

            return reports;
        }

        [Route("report/modifierGroup/items")]
        public async Task<PaginationPreOrderObject<ModifierGroupReportItems>> GetModifierGroupItems(
            DateTime from, DateTime to, int modifierId, bool isCanceled, int currentPage, int pageSize)
        {
            to = to.Date.AddDays(1);
            from = from.Date;

            var query = _dbContext.ModifierGroupItems
                .Where(x =>
                    x.ModifierGroupId == modifierId &&
                    x.Order.IsCanceled == isCanceled &&
                    x.Order.Created >= from &&
                    x.Order.Created <= to)
                .OrderByDescending(x => x.Order.Created);

            var reports = await query
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .Select(x => new ModifierGroupReportItems()
                {
                    OrderTitle = $"{x.Order.Created} ({x.OrderId})",
                    Quantity = x.OrderItemModification.Quantity,
                })
                .ToListAsync();

            return new PaginationPreOrderObject<ModifierGroupReportItems>(
                reports,
                await query.CountAsync(),
                pageSize,
                currentPage);
        }
#endif

#if false // other version (PreOrder.IsPayed/TransactionDate/IsCanceled, PreOrderReport fields, TelvidorException); no client calls report/preOrder or report/hide/{id}
        [Route("preOrder")]
        public async Task<PaginationPreOrderObject<PreOrderReport>> GetPreOrders(
            DateTime from, DateTime to, int currentPage, int pageSize)
        {
            to = to.Date.AddDays(1);
            from = from.Date;

            var baseQuery = _dbContext.PreOrders
                .Where(x => x.IsPayed &&
                            x.TransactionDate >= from &&
                            x.TransactionDate < to)
                .Select(x => new PreOrderReport()
                {
                    Id = x.Id,
                    PaymentTypeId = x.ExpencePaymentGroup.PaymentGroupId,
                    DeliveryPrice = x.DeliverPrice,
                    TotalCount = x.TotalPrice,
                    TransactionDate = x.TransactionDate,
                    IsCanceled = x.IsCanceled,
                    ClientName = x.ClientName,
                    ClientPhone = x.ClientPhone,
                    ClientCount = x.ClientCount,
                    IsDelivery = x.IsDelivery,
                });

            var count = await baseQuery.CountAsync();
            // Card sums are computed over the full filtered set before paging, so they describe
            // every paid pre-order in the range, not just the page shown. Canceled pre-orders are
            // still included in this set.
            var (localCreditCash, unionUzCash) = await GetCreditCardSums(baseQuery);
            
            var payedPreOrders = await baseQuery
                .OrderByDescending(x => x.TransactionDate)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            var obj = new PaginationPreOrderObject<PreOrderReport>(payedPreOrders,
                count,
                pageSize,
                currentPage);

            obj.LocalPaymentCreditCardSum = localCreditCash;
            obj.UnitonPaymentCreditCardSum = unionUzCash;

            return obj;
        }

        [HttpPost("hide/{id}")] 
        public async Task<IActionResult> HidePreOrder(int id)
        {
            var order = await _dbContext.PreOrders.FindAsync(id);
            if (order == null)
                throw new TelvidorException(ErrorCodes.cEntityNotFound, $"PreOrder({id}) not found");

            // Hiding is a soft flag: the pre-order stays in the table and still shows up in the
            // pre-order report with IsCanceled set. A missing id raises the not-found error
            // instead of returning 404 directly.
            order.IsCanceled = true;
            await _dbContext.SaveChangesAsync();

            return NoContent();
        }
#endif
    }
#pragma warning restore 1591
}
