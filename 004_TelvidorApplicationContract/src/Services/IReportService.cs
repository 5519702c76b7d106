/*
 * Declares the asynchronous report contract. Each method takes either a query object or explicit
 * dates, ids and paging values. It returns a task holding report rows, a single detail object or a
 * paged wrapper. The paged wrappers differ by method (PaginationObjectWithTotal,
 * PaginationServiceObject, PaginationDebtObject and others) rather than sharing one type, so
 * callers must read the wrapper each method names.
 */
using Telvidor.Application.Contract.Model;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IReportService
    {
        Task<IEnumerable<ReportByPaymentMethod>> GenerateByPaymentMethod(ReportPaymentTypeQuery reportPaymentTypeQuery);
        /// <summary>
        /// Unlike most methods here, the date range and paging arrive as separate arguments rather
        /// than inside a query object.
        /// </summary>
        Task<PaginationObjectWithTotal<ReportOrderPerDay>> GenerateOrderPerDays(DateTime from, DateTime to, int currentPage, int pageSize);
        /// <summary>
        /// The requestedWorkerId travels beside the query, so the caller's worker id is kept apart
        /// from the filter values.
        /// </summary>
        Task<OrderPagination> GenerateOrderReport(ReportOrderQuery reportPaymentQuery, int requestedWorkerId);
        Task<PaymentsPagination> GenerateReportByPayments(ReportByPaymentsQuery reportByPaymentsQuery);
        Task<PaginationServiceObject<ReportServiceItemDto>> GenerateReportByServiceItem(ReportServiceItemQuery reportServiceQuery);
        
        Task<ReportServiceItemDetailDto> GetServiceItemDetailed(int id);

        Task<ServiceItemGroupedPagination> GetGroupedServiceItem(ReportServiceItemGroupedQuery reportServiceQuery);
        Task<PreOrderOverallDto> GeneratePreOrderOverall(ReportPreOrderQuery reportPreOrderQuery);
        Task<IEnumerable<ReportPreOrderPerTimeInterval>> GeneratePreorderOverallPerTime(ReportPreOrderPerTimeQuery reportPreOrderPerTimeQuery);
        Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GenerateIngredientMovement(ReportIngredientHistoryQuery reportIngredientHistoryQuery);
        Task<IEnumerable<ReportIngredientHistoryDetailDto>> GenerateIngredientMovementDetail(ReportIngredientHistoryDetailQuery reportIngredientHistoryDetailQuery);
        Task<PaginationDebtObject<DebtDto>> GenerateDebtReport(ReportDebtQuery reportDebtQuery);
        Task<CustomerDebtDetailedDto> GenerateDetailedDebtByCustomerList(ReportDebtsDetailByCustomerQuery reportQuery);
        Task<IEnumerable<ABCXYZResult>> GenerateABCXYZByProducts(ABCZYZQuery aBCZYZQuery);

        Task<WorkerReportModelData> GenerateWorkerReport(WorkerReportQuery workerReportQuery);

        Task<ReportOverall> GenerateOverallReport(ReportOverallQuery reportOverallQuery);

        Task<PaginationCanceledObject<CanceledItemReportModel>> GenerateCanceledReport(ReportCanceledQuery reportCanceledQuery);

        /// <summary>
        /// Takes only the date range with no paging, and returns a List rather than a paged
        /// wrapper.
        /// </summary>
        Task<List<ProductCoefficientReportModel>> GenerateProductCoefficientReport(DateTime from, DateTime to);
        Task<ReportPreOrderDetail> GeneratePreOrderDetailReport(int id);
        Task<ReportOrderDetailDto> GetOrderDetail(int orderId);
    }
}
