using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using TelviDor.Shared.Models;
using TelviDor.Shared.Models.ReportModels;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Model;
using TelviDor.Shared.Enums;

using IReportService = Telvidor.Application.Contract.Services.IReportService;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Domain.Entities.Filters;
using Mapster;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Thin pass-through. The id is handed to the transaction service unchanged, with no
        /// validation here.
        /// </summary>
        [HttpGet("transaction/{id}/history")]
        public async Task<List<TransactionHistoryDto>> GetTransactionHistory(int id)
        {
            var history = await _transactionService.GetTransactionHistory(id);
            return history;
        }

        [HttpGet("order/per-days")]
        public Task<PaginationObjectWithTotal<ReportOrderPerDay>> GenerateOrdersPerDay(DateTime from, DateTime to, int currentPage, int pageSize)
            => _reportService.GenerateOrderPerDays(from, to, currentPage, pageSize);

        /// <summary>
        /// The courier report takes both a page number and an explicit skip. Both go into the query
        /// object unchanged, and the service decides how they combine.
        /// </summary>
        [HttpGet("couriers")]
        public async Task<PaginationCourierObject<ReportCourierModel>> GenerateCourierReport(DateTime from, DateTime to, int currentPage, int pageSize, int courierId, int workerId, int skip)
            => await GetReportCourierOrders(from, to, courierId, workerId, pageSize, currentPage, skip);


        [HttpGet("table-order")]
        public async Task<PaginationTableOrderObject<ReportTableOrderModel>> GenerateReportTableOrder([FromQuery] ReportTableQuery query)
            => await GetTableOrderReport(query.Adapt<TableOrderReportFilter>());

        [HttpGet("overall")]
        public async Task<ReportOverall> GenerateOverallReport([FromQuery] ReportOverallQuery reportOverallQuery)
            => await _reportService.GenerateOverallReport(reportOverallQuery);

#if false // other version (ReportDebt.TotalPrice/Full/Cashier/Status, OrderState/OrderChannel); GET report/debt is served below by GetReportGridDebt (ReportController.DebtGrids.cs)
        [HttpGet("debt")]
        public async Task<PaginationDebtObject<ReportDebt>> GenerateDebtReport([FromQuery]ReportOrderDebtQuery requestQuery)
        {
            // Builds one projected query that serves three reads: the debt sum, the row count and
            // the page. All three see the same date filter, so the totals always describe the
            // whole filtered set, not only the current page.
            var query = _dbContext.OrderDebts
                .AsNoTracking()
                // Filter by given date
                .WhereIf(requestQuery.From != null && requestQuery.To != null, debt => debt.Created.Date >= requestQuery.From.Value.Date && debt.Created.Date <= requestQuery.To.Value.Date)
                .Select(debt => new ReportDebt
                {
                    Id = debt.OrderId,
                    TotalPrice = debt.Order.Total,
                    DebtAmount = debt.Amount,
                    CreatedDate = debt.Created,
                    Full = debt.FullyPaid,
                    
                    First = debt.InitialDebt,
                    Cashier = debt.Order.Worker.Name,
                    Status = (OrderState)debt.Order.State,
                    Channel = (OrderChannel)debt.Order.Channel,

                    CustomerId = debt.CustomerId.ToString(),
                    CustomerName = debt.Customer.FIO,
                    PhoneNumber = debt.Customer.PhoneNumber,

                    LastPaymentAmount = debt.PayedOrderDebts.OrderByDescending(x => x.Created).Select(p => (double?)p.Amount).FirstOrDefault(),

                    LastPaymentDate = debt.PayedOrderDebts.OrderByDescending(x => x.Created).Select(x => (DateTime?)x.Created).FirstOrDefault(),
                });

            // Calculate total debt summ after filter is done
            var totalDebtAmount = await query.SumAsync(x => x.DebtAmount);

            // Get total record after filter is applied
            var total = await query.CountAsync();

            // Only a property of the report row may be used for ordering
            var orderByProperty = typeof(ReportDebt).GetProperty(requestQuery.OrderBy ?? "CreatedDate", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.Name ?? "CreatedDate";

            // Prepare a expresion where we want order by, by default it's asc
            var orderByExpression = string.Format("{0}", orderByProperty);

            // Get paginated debts
            var paginated = await query
                .OrderBy(orderByExpression + "  " + (requestQuery.Desc ? "desc" : "asc"))
                .Skip((requestQuery.CurrentPage - 1) * requestQuery.PageSize)
                .Take(requestQuery.PageSize)
                .ToListAsync();

            // Page count rounds up, e.g. 45 rows with a page size of 20 give 3 pages. A page size
            // of zero makes the decimal division throw, so callers must send a positive size.
            return new PaginationDebtObject<ReportDebt>(
                paginated,
                requestQuery.CurrentPage,
                requestQuery.PageSize,
                (uint)total,
                (uint)Math.Ceiling((decimal)total / requestQuery.PageSize),
                totalDebtAmount
            );
        }
#endif
        [HttpGet("debt")]
        public Task<PaginationDebtObject<ReportDebt>> GenerateDebtReport([FromQuery] ReportOrderDebtQuery requestQuery)
            => GetReportGridDebt(requestQuery);

        [HttpGet("debt/{debtId}")]
        public async Task<IActionResult> GenerateDebtReport(int debtId)
        {
            // The debt id is matched after projection, on DebtDetailDto.DebtId, which is filled
            // from the debt's own Id. When no debt has that id, the result is null and the
            // response is still 200 with an empty body, not a 404.
            var result = await _dbContext.OrderDebts.AsNoTracking()
                .Select(x => new DebtDetailDto
                {
                    DebtAmount = x.Amount,
                    CreatedAt = x.Created,
                    CustomerName = x.Customer.FIO,
                    CustomerPhoneNumber = x.Customer.PhoneNumber,
                    OrderId = x.OrderId,
                    Comment = x.Comment,
                    DebtId = x.Id,
                    FullyPayed = x.FullyPaid,
                    Payments = x.PayedOrderDebts.Select(p => new OrderdDebtPaymentDto
                    {
                        Amount = p.Amount,
                        PaymentMethodId = p.PaymentMethodId,
                        CreatedAt = p.Created,
                        PaymentMethodTitle = p.PaymentMethod.Title,
                        WorkerId = p.WorkerId,
                        WorkerName = p.Worker.Name,
                    }),
                    WorkerName = x.Worker.Name
                })
                .FirstOrDefaultAsync(t => t.DebtId == debtId);

            // Payments stays a deferred projection inside the DTO. EF Core usually runs such
            // nested collections as part of the same query before returning, so the list is
            // expected to be filled by the time Ok() is reached.
            return Ok(result);
        }

        [HttpGet("debt/payment/{id}")]
        public async Task<IActionResult> GenerateDebtReportByPaymentId(int id)
        {
            // Here DebtDetailDto.DebtId holds the payment's Id, not the debt's, so the route id is
            // matched against payment ids. DebtAmount and CreatedAt also describe the payment
            // itself. Only the order id, comment, fully-paid flag and cashier come from the parent
            // debt.
            var result = await _dbContext.PayedOrderDebts.AsNoTracking()
                .Select(x => new DebtDetailDto
                {
                    DebtAmount = x.Amount,
                    CreatedAt = x.Created,
                    CustomerName = x.OrderDebt.Customer.FIO,
                    CustomerPhoneNumber = x.OrderDebt.Customer.PhoneNumber,
                    OrderId = x.OrderDebt.OrderId,
                    Comment = x.OrderDebt.Comment,
                    DebtId = x.Id,
                    FullyPayed = x.OrderDebt.FullyPaid,
                    WorkerName = x.OrderDebt.Worker.Name,
                    Payments = new[] { new OrderdDebtPaymentDto
                    {
                        Amount = x.Amount,
                        PaymentMethodId = x.PaymentMethodId,
                        CreatedAt = x.Created,
                        PaymentMethodTitle = x.PaymentMethod.Title,
                        WorkerId = x.WorkerId,
                        WorkerName = x.Worker.Name
                    } }
                })
                .FirstOrDefaultAsync(t => t.DebtId == id);

            return Ok(result);
        }

        [HttpGet("canceled-items")]
        public async Task<PaginationCanceledObject<CanceledItemReportModel>> GenerateCancelOrderAndOrderItems([FromQuery]ReportCanceledQuery query)
            => await _reportService.GenerateCanceledReport(query);


        [HttpGet("product-coefficient")]
        public async Task<List<ProductCoefficientReportModel>> GenerateProductCoefficientReport(DateTime from, DateTime to)
            => await _reportService.GenerateProductCoefficientReport(from, to);

        /// <summary>
        /// With ignorePagination true, the service gets a flag to return all rows in range. The
        /// page number and page size are still passed through but may be unused.
        /// </summary>
        [HttpGet("ingredient-income")]
        public async Task<PaginationIncomeObject<TelviDor.Shared.DTO.IngredientIncomeDto>> GenerateIngredientIncomeReport(DateTime from, DateTime to, int currentPage, int pageSize, int categoryId, int warehouseId, bool ignorePagination = false)
            => await GetIncomingReport(from, to, categoryId, warehouseId, ignorePagination, currentPage, pageSize);


        /// <summary>
        /// Only a start date and a single weekday are taken. The service decides how far the range
        /// reaches from fromDate.
        /// </summary>
        [HttpGet("by-products-per-day-of-week")]
        public async Task<IEnumerable<ReportProductsByDayOfWeek>> GenerateReportByProductsPerDayOfWeek(DateTime fromDate, DayOfWeek dayOfWeek, int categoryId)
            => await GetProductsSoldInPeriodReport(fromDate, categoryId, dayOfWeek);

        [HttpGet("pre-order")]
        public async Task<PaginationPreOrderObject<PreOrderReport>> GenereatePreOrderReport(DateTime from, DateTime to, int currentPage, int pageSize)
            => await GetPreOrderReports(from, to, currentPage, pageSize);

        /// <summary>
        /// This action and the ones on "pre-order" and "pre-order/per-time" share one method name.
        /// They are told apart only by route template and parameter type, so their routes must stay
        /// distinct.
        /// </summary>
        [HttpGet("pre-order/overall")]
        public async Task<PreOrderOverallDto> GenereatePreOrderReport([FromQuery]ReportPreOrderQuery reportPreOrderQuery)
        => await _reportService.GeneratePreOrderOverall(reportPreOrderQuery);

        [HttpGet("pre-order/per-time")]
        public async Task<IEnumerable<ReportPreOrderPerTimeInterval>> GenereatePreOrderReport([FromQuery] ReportPreOrderPerTimeQuery reportPreOrderPerTimeQuery)
            => await _reportService.GeneratePreorderOverallPerTime(reportPreOrderPerTimeQuery);


        [HttpGet("{id}/pre-order")]
        public async Task<ReportPreOrderDetail> GeneratePreOrderDetail(int id)
            => await _reportService.GeneratePreOrderDetailReport(id);



        /// <summary>
        /// The worker id is taken from the request header, not the query. The same query may
        /// therefore give different results for different callers.
        /// </summary>
        [HttpGet("orders")]
        public Task<OrderPagination> GenerateOrdersReport([FromQuery] ReportOrderQuery reportPaymentQuery)
            => _reportService.GenerateOrderReport(reportPaymentQuery, GetWorkerIdFromRequestHeader());

        [HttpGet("payment-method")]
        public Task<IEnumerable<ReportByPaymentMethod>> GenerateReportByPaymentMethods([FromQuery] ReportPaymentTypeQuery reportPaymentQuery)
            => _reportService.GenerateByPaymentMethod(reportPaymentQuery);

        [HttpGet("payments")]
        public Task<PaymentsPagination> GenerateReportByAllPayments([FromQuery] ReportByPaymentsQuery reportPaymentQuery)
            => _reportService.GenerateReportByPayments(reportPaymentQuery);

        [HttpGet("services/grouped")]
        public Task<ServiceItemGroupedPagination> GenerateGroupedServiceReport([FromQuery] ReportServiceItemGroupedQuery reportServiceQuery)
         => _reportService.GetGroupedServiceItem(reportServiceQuery);

        [HttpGet("service/{serviceId}")]
        public Task<PaginationServiceObject<ReportServiceItemDto>> GenerateServiceItemsReport([FromRoute] int serviceId, [FromQuery] ReportServiceItemQuery reportServiceQuery)
        {
            // The route value always overrides any ServiceId sent in the query string, so the path
            // alone decides which service is reported.
            reportServiceQuery.ServiceId = serviceId;
            return _reportService.GenerateReportByServiceItem(reportServiceQuery);
        }
        /// <summary>
        /// This overload shares its name with the service report above and differs only by route.
        /// Routing depends on keeping "service/" and "service-item/" separate.
        /// </summary>
        [HttpGet("service-item/{serviceItemId}")]
        public Task<ReportServiceItemDetailDto> GenerateServiceItemsReport(int serviceItemId)
        {
            return _reportService.GetServiceItemDetailed(serviceItemId);
        }

        [HttpGet("ingredients-movement")]
        public Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GenerateIngredientMovement([FromQuery] ReportIngredientHistoryQuery reportIngredientHistoryQuery)
        {
            return _reportService.GenerateIngredientMovement(reportIngredientHistoryQuery);
        }

        [HttpGet("ingredients-movement/detail")]
        public Task<IEnumerable<ReportIngredientHistoryDetailDto>> GenerateIngredientMovement([FromQuery] ReportIngredientHistoryDetailQuery reportIngredientHistoryQuery)
        {
            return _reportService.GenerateIngredientMovementDetail(reportIngredientHistoryQuery);
        }


        [HttpGet("debts")]
        public Task<PaginationDebtObject<DebtDto>> GenerateDebtsReport([FromQuery] ReportDebtQuery reportDebtQuery)
        {
            return _reportService.GenerateDebtReport(reportDebtQuery);
        }

        /// <summary>
        /// "debt/customer" sits beside the "debt/{debtId}" route. Because debtId has no type
        /// constraint, the literal segment is what keeps the routes apart. Adding an int constraint
        /// to debtId would make the split safer.
        /// </summary>
        [HttpGet("debt/customer")]
        public Task<CustomerDebtDetailedDto> GenerateDebtsReport([FromQuery] ReportDebtsDetailByCustomerQuery reportDebtQuery)
        {
            return _reportService.GenerateDetailedDebtByCustomerList(reportDebtQuery);
        }

        /// <summary>
        /// The route spelling "abzxyz" is part of the public API. Clients call it as written, so
        /// renaming it breaks them.
        /// </summary>
        [HttpGet("abzxyz")]
        public Task<IEnumerable<ABCXYZResult>> GenerateABCXYZAnalize([FromQuery] ABCZYZQuery aBCZYZQuery)
        {
            return _reportService.GenerateABCXYZByProducts(aBCZYZQuery);
        }

        /// <summary>
        /// Only this paginated endpoint returns a plain PaginationObject without a total. All the
        /// other report pages use typed pagination wrappers that carry totals.
        /// </summary>
        [HttpGet("labels")]
        public async Task<PaginationObject<ReportOrderItemLabelGetDto>> GetOrderRelatedLabels([FromQuery] OrderLabelGetQuery query)
            => await GetOrderItemLabels(query);
    }
}
