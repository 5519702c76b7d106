/*
 * Serves the report endpoints for order payments, category sales and returns, sold products,
 * cash-box transactions and call-centre orders, all reading through _dbContext. Most endpoints
 * build an EF Core query, read one page of rows from it, then run several separate aggregate
 * queries over the same filters. These are awaited one after another on the one context. The
 * payments and category reports instead load every row, total the rows in memory and page the list
 * there. CallCenterOrders is the shared base of the call-centre and food point reports, so both
 * select orders by creation time and the same order-type bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// The reports the client (009 ReportApiService) asks for under these routes.
    /// </summary>
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// The orders report (its filters and rows) with each order's and the range's cash and card
        /// sums, debts, cashback and VAT. Not canceled orders count in the sums.
        /// </summary>
        [HttpGet("payment")]
        public async Task<ReportPaymentRoot> GenerateReportPayment([FromQuery] ReportOrderQuery query)
        {
            // The caller's choice is read before the query object is changed and passed on, and it
            // later decides whether Items is cut to one page.
            var skipPagination = query.SkipPagination;
            // The service is asked for every row so that the sums below cover the whole filter,
            // not one page; paging happens at the end, in memory.
            query.IgnorePagination = true;
            var report = await _reportService.GenerateOrderReport(query, GetWorkerIdFromRequestHeader());
            // Every payment method's type is loaded once into a dictionary, so Paid can sort each
            // payment into cash or card in memory.
            var types = await _dbContext.PaymentMethods.ToDictionaryAsync(t => t.Id, t => t.Type);
            // Example: payments of 30 cash, 20 card and 10 cash give TotalCash 40 and TotalCard
            // 20. PayedTotal is 60, because it adds every payment whatever its type.
            decimal Paid(ReportOrderV2 order, PaymentType type) => order.Payments.Where(p => types.GetValueOrDefault(p.PaymentMethodId) == type).Sum(p => p.Amount);
            var items = report.Items.Select(t => new ReportPaymentModel
            {
                OrderId = t.OrderId,
                OrderNumber = t.OrderNumber,
                OrderType = t.OrderType,
                ExternalOrderType = t.ExternalOrderType,
                Total = t.Total,
                TotalDiscount = t.TotalDiscount,
                TotalCash = Paid(t, PaymentType.Cash),
                TotalCard = Paid(t, PaymentType.Card),
                PayedTotal = t.Payments.Sum(p => p.Amount),
                Created = t.CreatedAt,
                Closed = t.ClosedAt,
                Canceled = t.IsCanceled,
                WorkerCreatedId = t.WorkerCreatedId,
                WorkeClosedId = t.WorkerClosedId,
                TableModelId = t.TableId,
                TableTitle = t.TableTitle,
                HallId = t.HallId ?? 0,
                HasDebt = t.IsDebt,
                FullyPayedDebt = t.IsDebtPayed,
                WorkerShiftId = t.WorkerShiftId
            }).ToList();
            // Only orders that are not canceled feed OrdersCount, the cash and card sums and,
            // through ids, the debt, cashback and VAT sums. Canceled orders still appear in Items
            // and ItemsCount.
            var payed = items.Where(t => !t.Canceled).ToList();
            var ids = payed.Select(t => t.OrderId).ToList();
            // This is still a query, not a list: Cashback and VATTotal each run it as a separate
            // SQL sum, with ids sent as an IN list.
            var orders = _dbContext.Orders.Where(t => ids.Contains(t.Id));
            // Paging works on the in-memory list: CurrentPage 2 and PageSize 20 skip 20 rows and
            // keep up to the next 20. TotalIfDiscountDoesntExist adds the discount back, so a
            // Total of 900 with DiscountAmount 100 gives 1000. Paid debts are matched to orders
            // through their OrderDebt.
            return new ReportPaymentRoot
            {
                Items = skipPagination ? items : items.Skip((query.CurrentPage - 1) * query.PageSize).Take(query.PageSize).ToList(),
                ItemsCount = items.Count,
                OrdersCount = payed.Count,
                Total = report.Total,
                TotalIfDiscountDoesntExist = report.Total + report.DiscountAmount,
                TotalCash = payed.Sum(t => t.TotalCash),
                TotalCard = payed.Sum(t => t.TotalCard),
                DebtTotal = await _dbContext.OrderDebts.Where(t => ids.Contains(t.OrderId)).SumAsync(t => t.Amount),
                PayedDebtTotal = await _dbContext.PayedOrderDebts.Where(t => ids.Contains(t.OrderDebt.OrderId)).SumAsync(t => t.Amount),
                Cashback = await orders.SumAsync(t => t.Cashback),
                VATTotal = await orders.SumAsync(t => t.VATTotal)
            };
        }

        /// <summary>
        /// Sales and returns per category (the filters of the category detail report), by title;
        /// paged when currentPage and pageSize are given.
        /// </summary>
        [HttpGet("category")]
        public async Task<CategoryReportRoot> GenerateCategoriesReport([FromQuery] CategoryReportQuery query, int currentPage, int pageSize)
        {
            // Sales are grouped in SQL by category id and title. SelfPrice is the unit self price
            // times the count, so 3 items at 40 give 120.
            var sold = await GetBaseCategoryQuery(query).GroupBy(x => new { x.Product.ProductCategoryId, x.Product.ProductCategory.Title })
                .Select(x => new CategoryReportModel
                {
                    CategoryId = x.Key.ProductCategoryId,
                    Title = x.Key.Title,
                    OrderedCount = x.Sum(t => t.Count),
                    Total = x.Sum(t => t.Total),
                    SelfPrice = x.Sum(t => t.SelfPrice * t.Count)
                })
                .ToListAsync();
            // Returns are grouped the same way. Math.Abs makes each return amount positive
            // whatever sign it is stored with, so -150 counts as 150.
            var returned = await GetBaseReturnCategoryQuery(query).GroupBy(x => new { x.Product.ProductCategoryId, x.Product.ProductCategory.Title })
                .Select(x => new CategoryReportModel
                {
                    CategoryId = x.Key.ProductCategoryId,
                    Title = x.Key.Title,
                    ReturnedQty = x.Sum(t => t.Quantity),
                    ReturnedTotal = x.Sum(t => Math.Abs(t.Amount))
                })
                .ToListAsync();
            // The two lists are merged in memory by category id, so a category with both sales and
            // returns becomes one row, and fields that one half never sets add nothing. Example:
            // 10 sold for 500 and 2 returned for 100 give one row of 10, 500, 2 and 100.
            var categories = sold.Concat(returned).GroupBy(t => t.CategoryId).Select(t => new CategoryReportModel
            {
                CategoryId = t.Key,
                Title = t.First().Title,
                OrderedCount = t.Sum(f => f.OrderedCount),
                Total = t.Sum(f => f.Total),
                SelfPrice = t.Sum(f => f.SelfPrice),
                ReturnedQty = t.Sum(f => f.ReturnedQty),
                ReturnedTotal = t.Sum(f => f.ReturnedTotal)
            }).OrderBy(t => t.Title).ToList();
            // Paging applies only when currentPage and pageSize are both above zero, and an absent
            // parameter binds as 0 and returns every row. Total is net of returns, so the example
            // row above adds 400.
            return new CategoryReportRoot
            {
                Items = currentPage > 0 && pageSize > 0 ? categories.Skip((currentPage - 1) * pageSize).Take(pageSize).ToList() : categories,
                ItemsCount = categories.Count,
                Total = categories.Sum(t => t.Total - t.ReturnedTotal)
            };
        }

        /// <summary>
        /// Products sold in orders closed in the range (canceled and unpaid orders left out).
        /// </summary>
        [HttpGet("products")]
        public Task<List<ProductOrderedModel>> GenerateProductsReport(DateTime from, DateTime to)
            => _dbContext.OrderItems.Where(x => x.Order.Closed >= from && x.Order.Closed <= to).OnlyPayed()
                .GroupBy(x => new { x.ProductId, x.Product.Title })
                .Select(x => new ProductOrderedModel
                {
                    Id = x.Key.ProductId,
                    Title = x.Key.Title,
                    OrderedCount = x.Sum(t => t.Count),
                    Total = x.Sum(t => t.Total)
                })
                .OrderByDescending(x => x.Total)
                .ToListAsync();

        /// <summary>
        /// Cash box incomes and outcomes (payment transactions) of the range; categoryId 0 and a
        /// negative transactionType keep all.
        /// </summary>
        [HttpGet("transaction")]
        public async Task<PaginationPaymentTransactionObject<PaymentTransactionReport>> GeneratePaymentTransactionsReport(DateTime from, DateTime to,
            int currentPage, int pageSize, int categoryId, int transactionType, bool skipPagination)
        {
            // The cast is done once, outside the query, so the filter compares against a captured
            // enum value. A negative number still casts without error, because C# enum casts do
            // not check range.
            var type = (PaymentTransactionType)transactionType;
            // Both ends of the range are inclusive, and these filters carry into every query built
            // from query below.
            var query = _dbContext.PaymentTransactions.Where(x => x.CreatedAt >= from && x.CreatedAt <= to)
                .WhereIf(categoryId != 0, x => x.PaymentTransactionCategoryItem.PaymentTransactionCategoryId == categoryId)
                .WhereIf(transactionType >= 0, x => x.PaymentTransactionType == type);
            // This stays deferred until paging below, and rows come newest first. In the
            // translated SQL, a transaction with no assigned worker gets a null name rather than
            // an error.
            var rows = query.OrderByDescending(x => x.CreatedAt).Select(x => new PaymentTransactionReport
            {
                Id = x.Id,
                CreatedAt = x.CreatedAt,
                Comment = x.Comment,
                Amount = x.Amount,
                PaymentTransactionType = x.PaymentTransactionType,
                CreatedWorkerId = x.CreatedWorkerId,
                CreatedWorkerName = x.CreatedWorker.Name,
                AssignedToWorkerId = x.AssignedToWorkerId,
                AssignedToWorkerName = x.AssignedToWorker.Name,
                PaymentTransactionCategoryItem = new PaymentTransactionCategoryItemDto
                {
                    Id = x.PaymentTransactionCategoryItemId,
                    PaymentTransactionCategoryId = x.PaymentTransactionCategoryItem.PaymentTransactionCategoryId,
                    Title = x.PaymentTransactionCategoryItem.Title
                },
                PaymentTransactionCategory = new PaymentTransactionCategoryDto
                {
                    Id = x.PaymentTransactionCategoryItem.PaymentTransactionCategoryId,
                    Title = x.PaymentTransactionCategoryItem.PaymentTransactionCategory.Title
                }
            });
            // Income and outcome are summed in two extra queries over the whole filter, not just
            // the page. Income 1200 and outcome 450 give a Total of 750.
            var income = await query.Where(x => x.PaymentTransactionType == PaymentTransactionType.Income).SumAsync(x => x.Amount);
            var outcome = await query.Where(x => x.PaymentTransactionType == PaymentTransactionType.Outcome).SumAsync(x => x.Amount);
            // When paging is not skipped it runs in SQL, and page 1 skips nothing. ItemsCount
            // counts every matching transaction, not only the page.
            return new PaginationPaymentTransactionObject<PaymentTransactionReport>
            {
                Items = await (skipPagination ? rows : rows.Skip((currentPage - 1) * pageSize).Take(pageSize)).ToListAsync(),
                ItemsCount = await query.CountAsync(),
                TotalIncome = income,
                TotalOutcome = outcome,
                Total = income - outcome
            };
        }

        /// <summary>
        /// Call-centre orders created in the range (of one operator unless workerId is 0); the sums
        /// leave canceled orders out, the operator's share is his created-order percent.
        /// </summary>
        [HttpGet("call-center")]
        public async Task<CallCenterReportModelRoot> GenerateCallCenterReport(DateTime from, DateTime to, int currentPage, int pageSize, int workerId,
            bool ignorePagination)
        {
            // Every query below builds on this one, so the worker filter also narrows the totals
            // and the salary sum.
            var orders = CallCenterOrders(from, to).WhereIf(workerId != 0, x => x.WorkerCreateId == workerId);
            var payed = orders.Where(x => !x.IsCanceled);
            // This is a subquery, not a list: it becomes an EXISTS over the orders that are not
            // canceled, so the cash and card sums follow the same filters.
            var payments = _dbContext.OrderPayments.Where(p => payed.Any(x => x.Id == p.OrderId));
            // Newest first; this ordering decides which orders fall on each page.
            var page = orders.OrderByDescending(x => x.Created);
            // WorkerFIO is read by a per-row subquery and is null when the order has no creating
            // worker. WorkerTotal is Total times WorkerCreatedPercent over 100, so 250 at 10
            // percent gives 25. The awaits run one by one because a single DbContext cannot run
            // queries in parallel.
            return new CallCenterReportModelRoot
            {
                Items = await (ignorePagination ? page : page.Skip((currentPage - 1) * pageSize).Take(pageSize)).Select(x => new CallCenterReportModel
                {
                    OrderId = x.Id,
                    Created = x.Created,
                    IsCanceled = x.IsCanceled,
                    Total = x.Total,
                    FoodPointId = x.FoodPointId,
                    PhoneNumber = x.Customer.PhoneNumber,
                    Address = x.CustomerAddress.Address,
                    WorkerId = x.WorkerCreateId ?? 0,
                    WorkerFIO = _dbContext.Workers.Where(w => w.Id == x.WorkerCreateId).Select(w => w.Name).FirstOrDefault(),
                    WorkerTotal = x.Total * x.WorkerCreatedPercent / 100
                }).ToListAsync(),
                ItemsCount = await orders.CountAsync(),
                OrdersCount = await payed.CountAsync(),
                Total = await payed.SumAsync(x => x.Total),
                TotalChange = await payed.SumAsync(x => x.Change),
                TotalCash = await payments.Where(p => p.PaymentMethod.Type == PaymentType.Cash).SumAsync(p => p.PaymentAmount),
                TotalCard = await payments.Where(p => p.PaymentMethod.Type == PaymentType.Card).SumAsync(p => p.PaymentAmount),
                WorkerTotalSalary = await payed.SumAsync(x => x.Total * x.WorkerCreatedPercent / 100)
            };
        }

        /// <summary>
        /// Lists the lines of one order by its id without checking the order's type, so an unknown
        /// id gives an empty list. Count is cast to double for the model.
        /// </summary>
        [HttpGet("call-center-detail/{orderId}")]
        public Task<List<CallCenterReportModelDetail>> GenerateCallCenterOrderDetail(int orderId)
            => _dbContext.OrderItems.Where(x => x.OrderId == orderId)
                .Select(x => new CallCenterReportModelDetail
                {
                    ProductTitle = x.Product.Title,
                    Count = (double)x.Count,
                    Price = x.Price,
                    Total = x.Total
                })
                .ToListAsync();

        /// <summary>
        /// The products of the range's not canceled call-centre orders, per food point and category.
        /// </summary>
        [HttpGet("food-point-category-grouped")]
        public async Task<IEnumerable<FoodPointGrouped>> GenerateFoodPointReport(DateTime from, DateTime to)
        {
            // Call-centre orders that are not canceled are flattened to their lines and summed in
            // SQL per food point, product and category, so one product sold at two food points
            // yields two rows.
            var items = await CallCenterOrders(from, to).Where(x => !x.IsCanceled).SelectMany(x => x.OrderItems)
                .GroupBy(x => new { x.Order.FoodPointId, x.ProductId, x.Product.ProductCategoryId, x.Product.Title })
                .Select(x => new
                {
                    x.Key.FoodPointId,
                    Product = new ProductGroupedInCategory
                    {
                        ProductId = x.Key.ProductId,
                        CategoryId = x.Key.ProductCategoryId,
                        ProductTitle = x.Key.Title,
                        Count = x.Sum(t => t.Count),
                        Total = x.Sum(t => t.Total)
                    }
                })
                .ToListAsync();
            // All category titles are read once, so the grouping helper can name each category
            // without further queries.
            var categories = await _dbContext.ProductCategories.ToDictionaryAsync(t => t.Id, t => t.Title);
            // The rows are grouped in memory, first by food point and then by category within it.
            return items.GroupBy(t => t.FoodPointId).Select(t => new FoodPointGrouped
            {
                FoodPointId = t.Key,
                Categories = t.Select(f => f.Product).GroupBy(f => f.CategoryId).Select(f => GetProductsGroupedByProductId(f, categories)).ToList()
            }).ToList();
        }

        /// <summary>
        /// OrderType is tested as bit flags, so an order whose type has the CallCenter bit, the
        /// LocalOrder bit or both qualifies. Orders are chosen by creation time with both ends
        /// inclusive, unlike the products report, which uses the closing time.
        /// </summary>
        private IQueryable<Order> CallCenterOrders(DateTime from, DateTime to) => _dbContext.Orders
            .Where(x => x.Created >= from && x.Created <= to)
            .Where(x => (x.OrderType & (OrderType.CallCenter | OrderType.LocalOrder)) != 0);
    }
}
