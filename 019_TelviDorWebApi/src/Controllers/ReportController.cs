using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Caching;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<ReportController> _logger;
        private readonly ITransactionService _transactionService;
        private readonly IReportService _reportService;
        private readonly IShiftQueryService _shiftService;

        public ReportController(TelviDorDbContext dbContext,
            ILogger<ReportController> logger,
            ITransactionService transactionService,
            IReportService reportService, IShiftQueryService shiftService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _transactionService = transactionService;
            _reportService = reportService;
            _shiftService = shiftService;
        }

        [HttpGet("order/{orderId}/detail")]
        public async Task<ReportOrderDetailDto> GetOrderDetail(int orderId)
        {
            try
            {
                return await _reportService.GetOrderDetail(orderId);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers get null rather than an error
                // status.
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return null;
        }


#if false // other version (OrderItem.Discount/Commission, ProductCategory.IsPersonalConsumption, CategoryReportModel fields); GET report/categories/shift/{shiftId} is served by CategoryReportForShift in ReportController.ShiftCategories.cs
        [HttpGet("categories/shift/{shiftId}")]
        public async Task<List<CategoryReportModel>> GetCategoriesReportByShiftId(int shiftId)
        {
            try
            {
                // Rows are grouped per category and per worker, so one category can appear several
                // times. Return fields are always zero here, because this endpoint reads no return
                // data.
                var query = await _dbContext.OrderItems.Where(x => x.Order.WorkerShiftId == shiftId)
                    .GroupBy(x => new
                    { 
                        x.Product.ProductCategoryId, 
                        x.Product.ProductCategory.IsPersonalConsumption,
                        x.WorkerId,
                        IgnoreFromReport = x.Product.Category.IgnoreFromReports
                    })
                    .Select(x => new CategoryReportModel()
                    {
                        IgnoreFromReports = x.Key.IgnoreFromReport,
                        IsPersonalConsumption = x.Key.IsPersonalConsumption,
                        CategoryName = x.Select(x => x.Product.ProductCategory.Title).FirstOrDefault(),
                        Count = x.Count(x => !x.Order.IsCanceled),
                        CountCanceled = x.Count(x => x.Order.IsCanceled),
                        Total = x.Where(i => !i.Order.IsCanceled).Sum(z => z.Total),
                        Discount = x.Where(i => !i.Order.IsCanceled).Sum(z => z.Discount),
                        Commission = x.Where(i => !i.Order.IsCanceled).Sum(z => z.Commission),
                        TotalCanceled = x.Where(i => i.Order.IsCanceled).Sum(z => z.Total),
                        DiscountCanceled = x.Where(i => i.Order.IsCanceled).Sum(z => z.Discount),
                        CommissionCanceled = x.Where(i => i.Order.IsCanceled).Sum(z => z.Commission),
                        Returned = 0,
                        ReturnedTotal = 0,
                        ReturnedDiscount = 0,
                        ReturnedCommission = 0,
                        WorkerId = x.Key.WorkerId
                    }).ToListAsync();

                var settings = await _transactionService.GetThirdPartySettings();

                // The index is decremented after RemoveAt so the element that slides into position
                // i is not skipped.
                for (var i = 0; i < query.Count; i++)
                {
                    var cat = query[i];
                    // With no third-party settings or no worker list, nothing is removed and every
                    // row is returned.
                    if(settings?.WorkerId == null)
                    {
                        continue;
                    }
                    // Rows with no worker are compared as worker 0. They are dropped only if 0 is
                    // in the configured list.
                    if(settings.WorkerId.Contains(cat.WorkerId ?? 0))
                        query.RemoveAt(i--);
                }
                return query;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return new List<CategoryReportModel>();
        }
#endif
        /// <summary>
        /// russian: рассчет расхода по категориям
        /// english: expense calculation by categories
        /// </summary>
        private IQueryable<OrderItem> GetBaseCategoryQuery(CategoryReportQuery query)
        {
            // OrderType -1 means "all types". The cast to the enum is harmless in that case,
            // because the filter is skipped. Hall and table filters apply only to Inside orders,
            // and the table filter only when a hall is also given.
            var _orderType = (OrderType)query.OrderType;

            IQueryable<OrderItem> queryable = _dbContext.OrderItems
                //обычные заказы
                .WhereIf(query.OrderType != -1, x => x.Order.OrderType == _orderType)
                //со статусом зала для заказов внутри
                .WhereIf(_orderType == OrderType.Inside && query.HallId != 0, x => x.Order.TableModel.HallId == query.HallId)
                .WhereIf(_orderType == OrderType.Inside && query.HallId != 0 && query.TableId != 0, x => x.Order.TableModelId == query.TableId)
                //тип оплаты
                .WhereIf(query.PaymentMethodId != 0, x => x.Order.OrderPayments.Any(payment => payment.PaymentMethodId == query.PaymentMethodId))
                //по группе продукта
                .WhereIf(query.ProductGroupId != 0, x => x.Order.ProductGroupId == query.ProductGroupId)
                //из за того что у нас нет смены в уведении расхода, может понадобитьс ѝ запрос по номеру заказа
                .WhereIf(!string.IsNullOrWhiteSpace(query.OrderNumber), x => x.Order.OrderNumber == query.OrderNumber)
                //так как в токен нет смены, делается запрос по номеру смены
                .WhereIf(int.TryParse(query.ShiftNumber, out var shiftId), x => x.Order.WorkerShiftId == shiftId)
                //заказы из различных источников
                .WhereIf(query.ExternalOrderType != 0, x => x.Order.ExternalOrder == query.ExternalOrderType)
                .WhereIf(query.ExternalOrderType != 0 && !string.IsNullOrWhiteSpace(query.ExternalName), x => x.Order.ExternalName == query.ExternalName)
                // для отчетов по фискальным документам
                .WhereIf(query.OnlyFiskal, x => x.Order.SendedToTax || x.Order.ExternalPaymentStatus == ExternalPaymentStatus.Success)
                //по категории
                .WhereIf(query.CategoryId != 0, x => x.Product.ProductCategoryId == query.CategoryId)
                //фильтрация по категориям в параметрах запроса
                .WhereIf(query.C != null && query.C.Any(), x => query.C.Contains(x.Product.ProductCategoryId))
                .OnlyPayed();

            // With IncludeNotClosedOrders, open orders are recognised by Closed ==
            // DateTime.MinValue and filtered by Created instead. Both bounds are inclusive.
            if (!query.IgnoreDate)
            {
                if (query.IncludeNotClosedOrders)
                {
                    queryable = queryable.Where(x => (x.Order.Closed >= query.From && x.Order.Closed <= query.To)
                        || (x.Order.Closed == DateTime.MinValue && x.Order.Created >= query.From && x.Order.Created <= query.To));
                }
                else
                {
                    queryable = queryable.Where(x => x.Order.Closed >= query.From && x.Order.Closed <= query.To);
                }
            }

            return queryable;
        }

        /// <summary>
        /// russian: рассчет расхода по категориям
        /// english: expense calculation by categories
        /// </summary>
        private IQueryable<OrderReturnLine> GetBaseReturnCategoryQuery(CategoryReportQuery query)
        {
            // This mirrors GetBaseCategoryQuery so that the returns endpoints are filtered the
            // same way as sales. Any filter added to one should be added to the other.
            var _orderType = (OrderType)query.OrderType;

            IQueryable<OrderReturnLine> queryable = _dbContext.OrderReturnLines
                //обычные заказы
                .WhereIf(query.OrderType != -1, x => x.OrderReturn.Order.OrderType == _orderType)
                //со статусом зала для заказов внутри
                .WhereIf(_orderType == OrderType.Inside && query.HallId != 0, x => x.OrderReturn.Order.TableModel.HallId == query.HallId)
                .WhereIf(_orderType == OrderType.Inside && query.HallId != 0 && query.TableId != 0, x => x.OrderReturn.Order.TableModelId == query.TableId)
                //тип оплаты
                .WhereIf(query.PaymentMethodId != 0, x => x.OrderReturn.Order.OrderPayments.Any(payment => payment.PaymentMethodId == query.PaymentMethodId))
                //по группе продукта
                .WhereIf(query.ProductGroupId != 0, x => x.OrderReturn.Order.ProductGroupId == query.ProductGroupId)
                //из за того что у нас нет смены в уведении расхода, может понадобитьс ѝ запрос по номеру заказа
                .WhereIf(!string.IsNullOrWhiteSpace(query.OrderNumber), x => x.OrderReturn.Order.OrderNumber == query.OrderNumber)
                //так как в токен нет смены, делается запрос по номеру смены
                .WhereIf(int.TryParse(query.ShiftNumber, out var shiftId), x => x.OrderReturn.Order.WorkerShiftId == shiftId)
                //заказы из различных источников
                .WhereIf(query.ExternalOrderType != 0, x => x.OrderReturn.Order.ExternalOrder == query.ExternalOrderType)
                .WhereIf(query.ExternalOrderType != 0 && !string.IsNullOrWhiteSpace(query.ExternalName), x => x.OrderReturn.Order.ExternalName == query.ExternalName)
                //для фискальных документов
                .WhereIf(query.OnlyFiskal, x => x.OrderReturn.Order.SendedToTax || x.OrderReturn.Order.ExternalPaymentStatus == ExternalPaymentStatus.Success)
                //по категории
                .WhereIf(query.CategoryId != 0, x => x.Product.ProductCategoryId == query.CategoryId)
                .WhereIf(query.C != null && query.C.Any(), x => query.C.Contains(x.Product.ProductCategoryId))

                .Where(t=> t.OrderReturn.Status != OrderReturnStatus.Canceled)
                .Where(t => !t.OrderReturn.Order.IsCanceled);

            // Returns are dated by ReturnDate, not by the order's close date. A return can
            // therefore fall in a different period than its sale.
            if (!query.IgnoreDate)
            {
                queryable = queryable.Where(x => x.OrderReturn.ReturnDate >= query.From && x.OrderReturn.ReturnDate <= query.To);
            }
               

            return queryable;
        }

        [HttpGet("category/{categoryId}/shift/{shiftId}")]
        public async Task<ReportCategoryRoot> GenerateProductsReportByCategoryIdAndShiftId([FromRoute] int shiftId, [FromRoute] int categoryId)
        {
            // Canceled orders are excluded here, unlike in GetCategoriesReportByShiftId. This view
            // only lists sold lines.
            var products = await _dbContext.OrderItems.Where(x => x.Order.WorkerShiftId == shiftId && !x.Order.IsCanceled && x.Product.ProductCategoryId == categoryId)
                .Select(x => new ProductPerOrderReportModel()
                {
                    Count = x.Count,
                    Created = x.Created,
                    OrderNumber = x.Order.OrderNumber,
                    OrderType = x.Order.OrderType,
                    ProductTitle = x.Product.Title,
                    Total = x.Total,
                    Price = x.Price,
                    IsCallCenter = x.Order.ExternalOrder == ExternalOrderType.Jowi,
                    ProductId = x.ProductId,
                    WorkerId = x.WorkerId,
                    WorkerName = x.WorkerId != null ? x.Worker.Name : null
                }).ToListAsync();

            var list = products.ToList();

            var groupedProducts = list.GroupBy(t => t.ProductId).Select(t => new ProductPerOrderGroupedReportModel()
            {
                ProductId = t.Key,
                Count = Math.Round(t.Sum(f => f.Count), 4),
                Price = t.Average(z => z.Price),
                ProductTitle = t.First().ProductTitle,
                Total = t.Sum(f => f.Total)
            });

            return new ReportCategoryRoot(list, groupedProducts);
        }

        [HttpGet("category/{categoryId}")]
        public async Task<ReportCategoryRoot> GenerateProductsReportByCategoryIdAndDates(int categoryId, [FromQuery] CategoryReportQuery paramQuery)
        {
            paramQuery.CategoryId = categoryId;
            var query = await GetBaseCategoryQuery(paramQuery)
                .Select(z =>
                    new ProductPerOrderReportModel()
                    {
                        Count = z.Count,
                        Created = z.Order.Created,
                        Closed = z.Order.Closed,
                        OrderNumber = z.Order.OrderNumber,
                        OrderType = z.Order.OrderType,
                        ProductTitle = z.Product.Title,
                        Total = z.Total,
                        Price = z.Price,
                        IsCallCenter = z.Order.ExternalOrder == ExternalOrderType.Jowi,
                        ProductId = z.ProductId,
                        WorkerId = z.WorkerId,
                        WorkerName = z.WorkerId != null ? z.Worker.Name : null
                    }).ToListAsync();

            // запрос на возврат
            query.AddRange(await GetBaseReturnCategoryQuery(paramQuery)
                .Select(t => new ProductPerOrderReportModel()
                {
                    Count = t.Quantity * -1,
                    OrderType = t.OrderReturn.Order.OrderType,
                    Created = t.OrderReturn.ReturnDate,
                    OrderNumber = t.OrderReturn.Order.OrderNumber,
                    ProductId = t.ProductId,
                    Price = t.Amount / t.Quantity,
                    WorkerName = t.OrderReturn.CreatedBy.Name,
                    WorkerId = t.OrderReturn.CreatedById,
                    ProductTitle = t.Product.Title,
                    Total = Math.Abs(t.Amount) * -1
                }).ToListAsync());

            // Price is a plain mean of line prices, including return prices, and is not weighted
            // by count.
            var groupedProducts = query.GroupBy(t => t.ProductId).Select(t => new ProductPerOrderGroupedReportModel()
            {
                ProductId = t.Key,
                Count = Math.Round(t.Sum(f => f.Count), 4),
                Price = t.Average(z => z.Price),
                ProductTitle = t.First().ProductTitle,
                Total = t.Sum(f => f.Total)
            });

            return new ReportCategoryRoot(query, groupedProducts);
        }

#if false // other version (OrderItem.Discount, ProductCategory.IsPersonalConsumption/IsWeightCategory); GET report/category-grouped is served by GetGroupedCategoriesNew in ReportController.GroupedCategories.cs
        [HttpGet("category-grouped")]
        public async Task<CategoryGroupedRoot> GenerateGroupedCategory([FromQuery] CategoryReportQuery categoryReportQuery)
        {
            //запрос на заказы
            // запрос на возврат
            var queryableCategory = GetBaseCategoryQuery(categoryReportQuery);
            var queryableReturnCategory = GetBaseReturnCategoryQuery(categoryReportQuery);
            // Materialises every matching order item in one go. The discount sum and the
            // per-category grouping below both work on this list in memory, not in the database.
            var allQueryable = await queryableCategory.ToListAsync();

            var querySumDif = allQueryable.Sum(x => x.Discount);
            var queryForCategories = allQueryable
                .GroupBy(x => new { 
                    x.Product.ProductCategoryId,
                    x.Product.ProductCategory.IsPersonalConsumption,
                    IgnoreFromReport = x.Product.Category.IgnoreFromReports })
                .Select(x => new { x.Key.ProductCategoryId, x.Key.IgnoreFromReport, x.Key.IsPersonalConsumption, count = x.Sum(t => t.Count), total = x.Sum(t => t.Total), DifferenceType = x.Sum(t => t.Discount) });
            
            // The categories are read from the database first; the let/FirstOrDefault then runs in
            // memory. Each category row re-runs the grouping of allQueryable, so cost grows with
            // categories times order items.
            var resultQuery = from t in await _dbContext.ProductCategories.ToListAsync()
                where t.IsWeightCategory == false
                              let checkIfCategoryExistsInOrders = queryForCategories.FirstOrDefault(x => x.ProductCategoryId == t.Id)
                              where checkIfCategoryExistsInOrders != null
                              select new CategoryGroupedModel()
                              {
                                  IgnoreFromReports = checkIfCategoryExistsInOrders.IgnoreFromReport,
                                  IsPersonalConsumption = checkIfCategoryExistsInOrders.IsPersonalConsumption,
                                  GroupedProductCount = checkIfCategoryExistsInOrders.count,
                                  GroupedProductPrice = checkIfCategoryExistsInOrders.count != 0
                                      ? checkIfCategoryExistsInOrders.total / checkIfCategoryExistsInOrders.count
                                      : 0,
                                  GroupedProductTotal = checkIfCategoryExistsInOrders.total,
                                  GroupedProductCategoryName = t.Title,
                                  DifferenceForPer = Math.Round(
                                SumByPercentage(queryForCategories.Sum(t => t.total),
                                    checkIfCategoryExistsInOrders.total)
                                    * querySumDif, 2),
                                  DifferenceType = checkIfCategoryExistsInOrders.DifferenceType,
                                  ProductCategoryId = checkIfCategoryExistsInOrders.ProductCategoryId
                              };
            // This grouping runs as a second database query over the same filters. Its
            // Average(Price) is a plain mean of line prices, not total / count as used in
            // resultQuery.
            var forNotSelectedCategories = await queryableCategory.GroupBy(x => x.Product.ProductCategoryId)
                .Select(t => new CategoryGroupedModel()
                {
                    IgnoreFromReports = t.Select(x => x.Product.Category.IgnoreFromReports).First(),
                    IsPersonalConsumption = t.Min(e => e.Product.ProductCategory.IsPersonalConsumption),
                    GroupedProductCount = t.Sum(q => q.Count),
                    GroupedProductTotal = t.Sum(q => q.Total),
                    GroupedProductCategoryName = t.Select(q => q.Product.ProductCategory.Title).First(),
                    GroupedProductPrice = t.Average(q => q.Price)
                }).ToListAsync();

            var forNotSelectedCategories2 = await queryableCategory.GroupBy(x => x.Product.ProductCategoryId)
                .Select(t => new CategoryGroupedModel()
                {
                    IgnoreFromReports = t.Select(x => x.Product.Category.IgnoreFromReports).First(),
                    IsPersonalConsumption = t.Min(e => e.Product.ProductCategory.IsPersonalConsumption),
                    GroupedProductCount = 0,
                    GroupedProductTotal = 0,
                    GroupedProductCategoryName = t.Select(q => q.Product.ProductCategory.Title).First(),
                    GroupedProductPrice = 0
                }).ToListAsync();

            var returnForCategories = await queryableReturnCategory.GroupBy(x => x.Product.ProductCategoryId)
                .Select(t => new CategoryGroupedModel()
                {
                    IgnoreFromReports = t.Select(x => x.Product.Category.IgnoreFromReports).First(),
                    IsPersonalConsumption = t.Min(e => e.Product.ProductCategory.IsPersonalConsumption),
                    GroupedProductCount = t.Sum(q => q.Count),
                    GroupedProductTotal = t.Sum(q => q.Total),
                    GroupedProductCategoryName = t.Select(q => q.Product.ProductCategory.Title).First(),
                    GroupedProductPrice = t.Average(q => q.Total / q.Count)
                }).ToListAsync();

            // Counts in returnForCategories are negated so that the join below can add them to the
            // sold counts. Prices are made absolute because t.Total / t.Count can come out
            // negative.
            foreach (var item in returnForCategories)
            {
                item.GroupedProductCount *= -1;
                item.GroupedProductPrice = Math.Abs(item.GroupedProductPrice);
            }

            var queryWithReturns = resultQuery.ToList();
            var totalSum = queryWithReturns.Sum(x => x.GroupedProductTotal);
            var totalDifSum = queryWithReturns.Sum(x=>x.DifferenceForPer);
            // Each category's DifferenceForPer is recomputed as its percentage share of totalSum
            // times the summed DifferenceForPer, to 4 places. For example, a category with total
            // 250 out of 1000, and a difference sum of 40, gets 25 * 40 = 1000. The value is
            // percent-scaled and not divided by 100. If totalSum is zero, SumByPercentage divides
            // by zero and throws.
            foreach (var qr in queryWithReturns)
            {
                qr.DifferenceForPer = Math.Round(
                    SumByPercentage(totalSum,
                        qr.GroupedProductTotal, 4)
                    * totalDifSum, 4);
            }

            // Categories found in the orders but dropped by resultQuery are appended here. The
            // weight-category filter is one way a category gets dropped. The comparer decides what
            // counts as already present.
            queryWithReturns.AddRange(forNotSelectedCategories.Except(queryWithReturns, new CategoryGroupedModelComparer()));
            // Returns are matched to order rows by category title, not by id. Two categories with
            // the same title would both absorb the same return rows. DifferenceForPer,
            // DifferenceType and ProductCategoryId are carried over from the order row.
            queryWithReturns = queryWithReturns.GroupJoin(returnForCategories, t => t.GroupedProductCategoryName, t => t.GroupedProductCategoryName, (item, categories) => new CategoryGroupedModel()
            {
                IgnoreFromReports = item.IgnoreFromReports,
                IsPersonalConsumption = item.IsPersonalConsumption,
                GroupedProductPrice = item.GroupedProductPrice,
                GroupedProductCategoryName = item.GroupedProductCategoryName,
                GroupedProductCount = item.GroupedProductCount + categories.Sum(t => t.GroupedProductCount),
                GroupedProductTotal = item.GroupedProductTotal + categories.Sum(t => t.GroupedProductTotal),
                DifferenceForPer = item.DifferenceForPer,
                DifferenceType = item.DifferenceType,
                ProductCategoryId = item.ProductCategoryId,
            }).ToList();

            //Значения которых не было в выборочных для категорий
            queryWithReturns.AddRange(forNotSelectedCategories2.Concat(returnForCategories).Except(queryWithReturns, new CategoryGroupedModelComparer()));
            
            return new CategoryGroupedRoot()
            {
                CategoryGroupedModels = queryWithReturns.OrderByDescending(x => x.GroupedProductTotal)

            };
        }
#endif

        /// <summary>
        /// Returns total as a percentage of num, rounded. For example, num 1000 and total 250 give
        /// 25.00. The argument names are swapped relative to their roles: num is the whole and
        /// total is the part. A zero num throws DivideByZeroException on decimal.
        /// </summary>
        static decimal SumByPercentage(decimal num, decimal total, int decimalPlaces = 2)
        {                                                  
            return Math.Round(((total * 100) / num), decimalPlaces);
        }

        [HttpGet("worker")]
        public async Task<WorkerReportModelData> GenerateWorkerReport([FromQuery] WorkerReportQuery workerReportQuery)
        {
            var aggregate = await _reportService.GenerateWorkerReport(workerReportQuery);
            return aggregate;
        }
        
#if false // other version (WorkerShift.End/Metadata holding a serialized WorkerReportModel); GET report/worker/{workerId}/detail and /grouped are served by WorkerReports and WorkerReportsGrouped in ReportController.WorkerDetail.cs
        [HttpGet("worker/{workerId}/detail")]
        public async Task<IActionResult> GenerateWorkerDetailReport([FromRoute] int workerId, [FromQuery] WorkerReportQuery request)
        {
            try
            {
                // Only the first shift that ends in the range is read. A worker with several
                // shifts in the range gets one of them, and no ordering is applied.
                var response = await _dbContext.WorkerShifts.FirstOrDefaultAsync(x =>
                    x.WorkerId == workerId && x.End >= request.From && x.End <= request.To);
                if (response != null)
                {
                    // A null Metadata makes DeserializeObject throw; the catch below turns that
                    // into BadRequest.
                    var data = JsonConvert.DeserializeObject<WorkerReportModel>(response.Metadata);
                    return Ok(data);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return BadRequest();
        }

        [HttpGet("worker/{workerId}/grouped")]
        public async Task<IActionResult> GenerateWorkerDetailedGroupedReport([FromRoute]int workerId, [FromQuery]WorkerReportQuery request)
        {
            try
            {
                var response = await _dbContext.WorkerShifts.FirstOrDefaultAsync(x =>
                    x.WorkerId == workerId && x.End >= request.From && x.End <= request.To);
                if (response != null)
                {
                    var report = JsonConvert.DeserializeObject<WorkerReportModel>(response.Metadata);
                    var data = GenerateGroupByCategoriesForWorkerReportGroup(report);
                    return Ok(data);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }
            
            return BadRequest();
        }
#endif

        [HttpGet("shift")]
        public async Task<PaginationObjectWithTotal<ReportShiftModel>> GenerateShiftReport(DateTime from, DateTime to,
            int currentPage, int pageSize, bool ignorePagination)
        {
            try
            {
                return await GetShiftsReports(from, to, currentPage, pageSize, ignorePagination);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return null;
        }

        [HttpGet("ingredient")]
        public async Task<PaginationObjectWithTotal<ReportIngredient>> GenerateIngredientReport(DateTime from,
            DateTime to, int warehouseId, int currentPage, int pageSize, bool ignorePagination = false)
        {
            try
            {
                return await GetReportDailyIngredient(warehouseId, from, to, currentPage, pageSize,
                    ignorePagination);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return null;
        }
        
        [HttpGet("ingredient/{ingredientId}/detail")]
        public async Task<PaginationObject<ReportIngredientDetailModel>> GenerateIngredientDetailReport(
            DateTime from, DateTime to, int warehouseId, int currentPage, int pageSize, [FromRoute]
            int ingredientId)
        {
            try
            {
                return await GetIngredientOut(warehouseId, ingredientId, from, to,
                    pageSize, currentPage);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return null;
        }

        [HttpGet("filter-order")]
        public async Task<PaginationObject<OrderFilterDTO>> FilterOrder(string orderNumber, int currentPage, int pageSize)
        {
            try
            {
                return await FilterOrderByNumber(orderNumber, currentPage, pageSize);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return null;
        }

        [HttpGet("report-ordertype")]
        public async Task<IEnumerable<ReportOrderType>> GenerateReportByOrderType(DateTime from, DateTime to)
        {
            try
            {
                // Both date bounds are inclusive on Closed, so open orders are left out. The
                // per-day breakdown groups by calendar date components of Closed.
                var query = await _dbContext.OrderItems.Where(x => x.Order.Closed >= from && x.Order.Closed <= to)
                    .OnlyPayed().GroupBy(x => x.Order.OrderType).Select(x => new ReportOrderType()
                    {
                        OrderType = x.Key,
                        Count = x.Count(t => !t.Order.IsCanceled),
                        Closed = x.Max(t => t.Order.Closed),
                        DataItems = x.GroupBy(b => new
                        {
                            year = b.Order.Closed.Year, month = b.Order.Closed.Month, day = b.Order.Closed.Day
                        })
                            .Select(z => new ReportOrderTypeDate()
                            {
                                Count = z.Count(t => !t.Order.IsCanceled),
                                Day = z.Key.day, Year = z.Key.year, Month = z.Key.month
                            }).ToList()
                    }).ToListAsync();

                // Count above counts item lines; the orders' number and sums come from the orders
                // themselves.
                var orders = await _dbContext.Orders.Where(x => x.Closed >= from && x.Closed <= to).OnlyPayed()
                    .GroupBy(x => x.OrderType).Select(x => new { x.Key, Count = x.Count(), Total = x.Sum(t => t.Total),
                        Delivery = x.Where(t => t.DeliveryPriceIncluded).Sum(t => t.DeliverPrice) }).ToListAsync();
                foreach (var item in query)
                {
                    var order = orders.FirstOrDefault(t => t.Key == item.OrderType);
                    (item.OrderCount, item.Total, item.DeliveryPriceTotal) = (order?.Count ?? 0, order?.Total ?? 0, order?.Delivery ?? 0);
                }

                return query;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Exception {Message}, InnerException {InnerMessage}, StackTrace {StackTrace}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }

            return new List<ReportOrderType>();
        }

        [HttpGet("worker-shift2")]
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetWorkerShifts(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            var data = await _shiftService.GetWorkerShifts(from, to, currentPage, pageSize);
            return data;
        }

        [HttpGet("worker-shift2/{id}/detail")]
        public async Task<WorkerShiftTransactionDto> GetWorkerShifts(int id)
        {
            var data = await _shiftService.GetWorkerShiftDetail(id);
            return data;
        }
    }
}
