using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
#if false // another version (payment transaction histories, item types of another program); ReportService.OverallPayments.cs holds GetPrePayments
        private async Task<(List<PaymentAmountAndType> net, List<PaymentAmountAndType> gross)> GetPrePayments(ReportScope scope)
        {
            var prePaymentsQ = _dbContext.PaymentTransactionHistories
                .Where(t => t.CreatedDate >= scope.From && t.CreatedDate <= scope.To)
                .WhereIf(scope.ShiftId.HasValue, p => p.WorkerShiftId == scope.ShiftId);

            // Each Sum runs as its own query against the shared filtered query; no rows are
            // loaded.
            var prePaymentsIsCash = prePaymentsQ.Where(t => t.PaymentType == PaymentType.Cash).Sum(t => t.Amount);
            var prePaymentsIsCashless = prePaymentsQ.Where(t => t.PaymentType == PaymentType.Cashless).Sum(t => t.Amount);
            var prePaymentsIsCard = prePaymentsQ.Where(t => t.PaymentType == PaymentType.Card).Sum(t => t.Amount);

            var prePayments = new List<PaymentAmountAndType>();
            // Only kinds with a positive total make it into the list, so a kind whose amounts net
            // to zero or below is left out instead of reported as 0.
            if (prePaymentsIsCash > 0)
                prePayments.Add(new PaymentAmountAndType(PaymentType.Cash, prePaymentsIsCash));

            if (prePaymentsIsCashless > 0)
                prePayments.Add(new PaymentAmountAndType(PaymentType.Cashless, prePaymentsIsCashless));

            if (prePaymentsIsCard > 0)
                prePayments.Add(new PaymentAmountAndType(PaymentType.Card, prePaymentsIsCard));

            var net = new List<PaymentAmountAndType>();
            var gross = new List<PaymentAmountAndType>();

            // Each kind was added at most once above, so every group holds one entry and net and
            // gross come out equal.
            var payments = prePayments.GroupBy(t => t.Type);
            // Outside shift mode both lists are returned empty even when prepayments exist.
            if (scope.ByShift)
            {
                foreach (var payment in payments)
                {
                    net.Add(new PaymentAmountAndType(payment.Key, payment.Sum(p => p.Amount)));
                    gross.Add(new PaymentAmountAndType(payment.Key, payment.Sum(p => p.Amount)));
                }
            }

            return (net, gross);
        }
#endif

        private async Task<(int orderCount, decimal canceledOrdersTotal, decimal total)> GetOrderStats(ReportScope scope)
        {
            // Closed orders feed the count; the not-closed query is narrowed below to canceled
            // orders for the canceled total.
            var f = BuildOrdersQuery(scope, filterOnlyPayed: true, FilterByCreatedDate);
            var canceledOrdQ = BuildOrdersQuery(scope, filterOnlyPayed: false, FilterByCreatedDate);
            var removedItemsQ = _dbContext.RemovedOrderItems.AsNoTracking();

            if (scope.OrderType is not null)
            {
                f = f.Where(t => t.OrderType == scope.OrderType);
                canceledOrdQ = canceledOrdQ.Where(t => t.OrderType == scope.OrderType);
                removedItemsQ = removedItemsQ.Where(t => t.Order.OrderType == scope.OrderType);
            }

            // In shift mode the voided items are matched only by the order's shift, with no date
            // range. Without a shift id there is nothing to match, so all three figures are
            // returned as zero, including the order count.
            if (scope.ByShift)
            {
                // filter ShiftBased orders
                if (scope.ShiftId is int sid)
                {
                    removedItemsQ = removedItemsQ.Where(r => r.Order.WorkerShiftId == sid);
                }
                else
                {
                    return (0, 0, 0);
                }
            }
            else
            {
                // filter IncomeBased orders
                removedItemsQ = removedItemsQ.Where(r => r.RemovedDate >= scope.From && r.RemovedDate <= scope.To)
                                             .WhereIf(scope.ShiftId != null, p => p.Order.WorkerShiftId == scope.ShiftId);
            }

            int count = await f.CountAsync();
            decimal canceledOrders = await canceledOrdQ.Where(t => t.IsCanceled).SumAsync(x => x.Total);
            // This is the value of items voided from orders, separate from the totals of whole
            // canceled orders.
            decimal total = await removedItemsQ.SumAsync(x => x.Total);

            return (count, canceledOrders, total);
        }

#if false // another version (payment transaction histories, item types of another program); ReportService.TopSoldProducts.cs holds GetTop5SoldProducts
        private async Task<IEnumerable<ProductCountDto>> GetTop5SoldProducts(ReportScope scope)
        {
            // Counts order lines, not quantities: a product on three lines is counted 3 whatever
            // each line's quantity. Only simple products are ranked, and ties at fifth place are
            // cut in whatever order the database returns.
            return await BuildOrdersQuery(scope, filterOnlyPayed: true, FilterByCreatedDate).SelectMany(t => t.Items)
                                                                        .Where(t => t.ProductType == ItemType.SimpleProduct)
                                                                        .Select(t => t.ProductId)
                                                                        .GroupBy(t => t)
                                                                        .Select(t => new ProductCountDto(t.Key, t.Count()))
                                                                        .OrderByDescending(t => t.Count)
                                                                        .Take(5)
                                                                        .ToListAsync();
        }
#endif

        /// <summary>
        /// Card change is netted once per order: of all an order's Cashless payments only the first
        /// one's Change counts, so an order split over two Cashless payments has its change
        /// subtracted only once. The result maps PaymentMethodId to the summed change; methods with
        /// no Cashless payment get no key.
        /// </summary>
        private static Dictionary<int, decimal> CalculateChanges(IEnumerable<OrderPaymentMin> allPayments) =>
            allPayments
                .Where(t => t.PaymentType == PaymentType.Cashless)
                .GroupBy(t => t.OrderId)
                .Select(g => g.First(p => p.PaymentType == PaymentType.Cashless))
                .GroupBy(p => p.PaymentMethodId)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.Change));

        /// <summary>
        /// Groups are keyed by type, method id and title together, so the same method id under two
        /// titles yields two rows, and both rows have the same change subtracted.
        /// </summary>
        private static IEnumerable<ReportOverallPaymentDto> GroupPayments(IEnumerable<OrderPaymentMin> payments, Dictionary <int,decimal> changeByPaymentMethodId) =>
            payments.GroupBy(t => new { t.PaymentType, t.PaymentMethodId, t.PaymentTitle })
                    .Select(g =>
                    {
                        var sum = g.Sum(x => x.PaymentAmount);
                        // A method absent from the change map leaves change at 0, so the sum is
                        // unchanged.
                        changeByPaymentMethodId.TryGetValue(g.Key.PaymentMethodId, out var change);
                        // Change is taken off only for Cashless groups. Example: Cashless payments
                        // of 120 and 80 with 15 change give 185. Cash and Card groups keep their
                        // raw sums even when their method id appears in the map.
                        if (g.Key.PaymentType == PaymentType.Cashless) sum -= change;
                        return new ReportOverallPaymentDto(g.Key.PaymentMethodId, g.Key.PaymentTitle, sum);
                    })
                    .OrderBy(t => t.PaymentTitle);

#if false // another version of this report (stations, worker profiles, brand attributes of another program); rebuilt below on this program's canceled orders and removed items
        public async Task<PaginationCanceledObject<CanceledItemReportModel>> GenerateCanceledReport(ReportCanceledQuery query)
        {
            var filter = new ReportFilter(query.Filter.Begin, query.Filter.End, shiftId: query.Filter.ShiftId);
            var fullQuery = _dbContext.RemovedOrderItems
                .Include(t => t.Order).ThenInclude(t => t.WorkerProfile)
                .Include(t => t.RemovedBy).ThenInclude(t => t.WorkerProfile)
                .Include(t => t.Order).ThenInclude(t => t.Station)
                .Include(t => t.AdditionalData)
                .AsNoTracking();

            if (filter.Begin is not null)
                fullQuery = fullQuery.Where(t => t.RemovedDate >= filter.Begin);

            if (filter.End is not null)
                fullQuery = fullQuery.Where(t => t.RemovedDate <= filter.End);

            if (filter.ShiftId is not null)
                fullQuery = fullQuery.Where(t => t.Order.WorkerShiftId == filter.ShiftId);
            // The total and the count cover every matching row before paging, so they describe the
            // whole filtered set and not just the returned page.
            var totalAmount = await fullQuery.SumAsync(id => id.Total);

            int totalItems = await fullQuery.CountAsync();

            // Rows are ordered by the requested column, and Id only breaks ties between equal
            // values. Enum.Parse throws when the direction string is not a SortDirection name. With
            // no sort column the page order is left to the database.
            if (query.Sort?.Column is not null)
            {
                fullQuery = fullQuery.OrderByDynamic(query.Sort.Column, (SortDirection)Enum.Parse(typeof(SortDirection), query.Sort.Direction))
                                     .ThenByDynamic(t => t.Id, SortDirection.Ascending);
            }

            // PageInfo is given the page number as requested, before the clamping below.
            var pageInfo = new PageInfo(query.Page, query.PageSize, totalItems);
            var totalPages = CalcTotalPages(totalItems, query.PageSize);
            var page = query.Page;
            // The clamp runs low bound first, then high. With zero items totalPages is likely 0,
            // so page becomes 0 and the Skip below gets a negative offset.
            if (page <= 1)
            {
                page = 1;
            }

            if (page > totalPages)
            {
                page = totalPages;
            }

            // Example: page 3 with page size 20 skips 40 rows and takes 20.
            var canceledItems = await fullQuery.Skip((page - 1) * query.PageSize)
                                               .Take(query.PageSize)
                                               .Select(t => new CanceledItemReportModel()
                                               {
                                                   CallNumber = t.Order.CallNumber,
                                                   Code = t.Code,
                                                   ItemTitle = t.ProductTitle,
                                                   Quantity = Math.Round(t.Quantity, 3),
                                                   VoidReason = t.AdditionalData.Reason,
                                                   Username = t.RemovedBy.WorkerProfile.FirstName + " " + t.RemovedBy.WorkerProfile.LastName,
                                                   VoidDate = t.RemovedDate.ToString("yyyy/MM/dd HH:mm:ss"),
                                                   StationNumber = t.Order.Station.Number,
                                                   BrandTitle = t.ProductBrandTitle,
                                                   Price = Math.Round(t.Price, 3),
                                                   VAT = Math.Round(t.Vat, 3),
                                                   VATPercent = Math.Round(t.VatPercent, 3),
                                                   ServicePercentage = Math.Round(t.ServicePercentage, 3),
                                                   Total = Math.Round(t.Total, 3),
                                                   OrderDate = t.Order.CreatedDate.ToString("yyyy/MM/dd HH:mm:ss"),
                                                   OrderId = t.Order.Id,
                                                   OrderType = t.Order.OrderType.ToString(),
                                                   VoidUserId = t.RemovedBy.Id,
                                                   StationTitle = t.Order.Station.Title,
                                                   WorkerName = t.Order.WorkerProfile.WorkerName,
                                                   Sender = t.Order.Customer.Name,
                                                   ProductTypeTitle = t.BrandAttribute.Title,
                                                   ProductTypes = JsonSerializer.Serialize(new ProductTypeJSON[] { new ProductTypeJSON()
                                                   {
                                                        // Code fills both Id_code and code.
                                                        BrandAttributeId = t.ProductBrandAttributeId,
                                                        CategoryAttributeId = t.ProductCategoryId,
                                                        Id = t.ProductId,
                                                        Id_code = t.Code,
                                                        code = t.Code,
                                                        title = t.ProductTitle,
                                                   } }, ReportingJsonConfig.Settings),
                                               }).ToListAsync();

            var pagedData = new PaginationCanceledObject<CanceledItemReportModel>(canceledItems, pageInfo, totalAmount);
            return pagedData;
        }
#endif

        public async Task<PaginationCanceledObject<CanceledItemReportModel>> GenerateCanceledReport(ReportCanceledQuery query)
        {
            int.TryParse(query.ShiftNumber, out var shiftId);
            var orderType = (OrderType)query.OrderType;

            var canceledOrderItems = await _dbContext.OrderItems
                .Where(x => x.Order.IsCanceled)
                .WhereIf(!query.IgnoreDate, x => x.Order.Closed >= query.From && x.Order.Closed <= query.To)
                .WhereIf(query.ReasonId > 0, x => x.Order.CancelReasonId == query.ReasonId)
                .WhereIf(query.WithWriteoff != null, x => x.Order.ShouldWriteOffStock == query.WithWriteoff)
                .WhereIf(query.WorkerId > 0, x => x.Order.WorkerCloseId == query.WorkerId)
                .WhereIf(query.OrderType >= 0, x => x.Order.OrderType == orderType)
                .WhereIf(shiftId > 0, x => x.Order.WorkerShiftId == shiftId)
                .Select(x => new CanceledItemReportModel
                {
                    TableTitle = x.Order.TableModel.Title,
                    Date = x.Order.Closed,
                    OrderId = x.OrderId,
                    Count = x.Count,
                    ProductPrice = x.Price,
                    ProductId = x.ProductId,
                    ProductTitle = x.Product.Title,
                    Total = x.Total,
                    WorkerId = x.Order.WorkerCloseId,
                    WorkerIdCreatedOrder = x.Order.WorkerCreateId,
                    WorkerIdClosedOrder = x.Order.WorkerCloseId,
                    OrderType = x.Order.OrderType,
                    Comment = x.Order.CancelComment,
                    ReasonName = x.Order.CancelReason.Title,
                    WithWriteoff = x.Order.ShouldWriteOffStock
                }).ToListAsync();

            var removedOrderItems = await _dbContext.RemovedOrderItems
                .WhereIf(!query.IgnoreDate, x => x.RemovedDate >= query.From && x.RemovedDate <= query.To)
                .WhereIf(query.ReasonId > 0, x => x.CancelReasonId == query.ReasonId)
                .WhereIf(query.WithWriteoff != null, x => x.ShouldWriteOffStock == query.WithWriteoff)
                .WhereIf(query.WorkerId > 0, x => x.WorkerId == query.WorkerId)
                .WhereIf(query.OrderType >= 0, x => x.Order.OrderType == orderType)
                .WhereIf(shiftId > 0, x => x.Order.WorkerShiftId == shiftId)
                .Select(x => new CanceledItemReportModel
                {
                    TableTitle = x.Order.TableModel.Title,
                    Date = x.RemovedDate,
                    OrderId = x.OrderId,
                    Count = x.Count,
                    ProductPrice = x.Price,
                    ProductId = x.ProductId,
                    ProductTitle = x.Product.Title,
                    Total = x.Total,
                    WorkerId = x.WorkerId,
                    WorkerIdCreatedOrder = x.Order.WorkerCreateId,
                    WorkerIdClosedOrder = x.Order.WorkerCloseId,
                    OrderType = x.Order.OrderType,
                    Comment = x.CancelComment,
                    ReasonName = x.CancelReason.Title,
                    WithWriteoff = x.ShouldWriteOffStock
                }).ToListAsync();

            var items = canceledOrderItems.Concat(removedOrderItems).OrderByDescending(x => x.Date).ToList();
            var workerIds = items.SelectMany(x => new[] { x.WorkerId, x.WorkerIdCreatedOrder, x.WorkerIdClosedOrder })
                .Where(x => x.HasValue).Select(x => x.Value).Distinct().ToList();
            var workers = await _dbContext.Workers.Where(x => workerIds.Contains(x.Id))
                .ToDictionaryAsync(x => x.Id, x => x.Name);
            foreach (var item in items)
            {
                item.WorkerName = item.WorkerId.HasValue ? workers.GetValueOrDefault(item.WorkerId.Value) : null;
                item.WorkerNameCreatedOrder = item.WorkerIdCreatedOrder.HasValue ? workers.GetValueOrDefault(item.WorkerIdCreatedOrder.Value) : null;
                item.WorkerNameClosedOrder = item.WorkerIdClosedOrder.HasValue ? workers.GetValueOrDefault(item.WorkerIdClosedOrder.Value) : null;
            }

            var page = query.IgnorePagination
                ? items
                : items.Skip((query.CurrentPage - 1) * query.PageSize).Take(query.PageSize);

            return new PaginationCanceledObject<CanceledItemReportModel>
            {
                Items = page.ToList(),
                ItemsCount = items.Count,
                TotalAmount = items.Sum(x => x.Total)
            };
        }

        internal class IngredientWarehouseQuery
        {
            public int Id { get; set; }
            public int WarehouseId { get; set; }
            public string WarehouseTitle { get; set; }
            public string Title { get; set; }
            public string UnitType { get; set; }
            public IEnumerable<int> IngredientCategories { get; set; }
        }

        internal class GetDataQuery
        {
            public GetDataQuery(string ingredientTitle, int warehouseId, int ingredientId, int categoryId, DateTime fromDate, DateTime toDate) : this(warehouseId, ingredientId, fromDate, toDate)
            {
                CategoryId = categoryId;
                IngredientTitle = ingredientTitle;
            }

            public GetDataQuery(int warehouseId, int ingredientId, DateTime fromDate, DateTime toDate)
            {
                WarehouseId = warehouseId;
                IngredientId = ingredientId;
                FromDate = fromDate;
                ToDate = toDate;
            }

            public int WarehouseId { get; set; }
            public string IngredientTitle { get; set; }
            public int IngredientId { get; set; }
            public int CategoryId { get; set; }
            public DateTime FromDate { get; set; }
            public DateTime ToDate { get; set; }
        }

        internal class QuantityAndPrice
        {
            public QuantityAndPrice(decimal quantity, decimal price)
            {
                Quantity = quantity;
                Price = price;
            }

            public decimal Quantity { get; set; }
            public decimal Price { get; set; }
        }

        internal class VariationPeriodData
        {
            public int Id { get; set; }
            public decimal Quantity { get; set; }
        }

        internal class WorkerMissing
        {
            public string WorkerName { get; set; }
            public int? WorkerId { get; set; }
            public decimal WorkerCreatedPercent { get; set; }
            public decimal WorkerClosedPercent { get; set; }
            public decimal WaiterPercent { get; set; }
            public decimal OrderTotal { get; set; }
            public decimal OrderTotalOnlyWithServicePercentageItems { get; set; }
            public int Type { get; set; }
        }

        /// <summary>
        /// Shared filter for the report helpers. ByShift selects shift-based figures; From and To
        /// are inclusive bounds.
        /// </summary>
        private sealed class ReportScope
        {
            public bool ByShift { get; init; }
            public int? ShiftId { get; init; }
            public OrderType? OrderType { get; init; }
            public DateTime From { get; init; }
            public DateTime To { get; init; }
        }

        internal class OrderPaymentMin
        {
            public decimal Change { get; set; }
            public decimal PaymentAmount{ get; set; }
            public PaymentType PaymentType { get; set; }
            public int PaymentMethodId { get; set; }
            public string PaymentTitle { get; set; }
            public int OrderId { get; set; }
        }
    }
}
