/*
 * Declares the asynchronous reporting contract of the API, in which every member returns a Task
 * wrapping a report model, a list, or one of several report-specific pagination wrappers. Filters
 * arrive in three shapes: explicit parameters such as date ranges and ids, query objects such as
 * ReportOrderDebtQuery, or a string-to-string dictionary whose keys the signature leaves open.
 * Paged members take currentPage and pageSize, and several add a boolean for bypassing paging.
 * Single-id members, such as GenerateReportPaymentDetails, pair with a list member like
 * GenerateReportPayment.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.Shared.Models.ReportModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IReportApiService
    {
        /// <summary>
        /// ignorePagination is the only optional argument and defaults to false; workerId must
        /// always be supplied.
        /// </summary>
        Task<CallCenterReportModelRoot> GenerateCallCenterHistoryReport(DateTime from, DateTime to, int currentPage, int pageSize, int workerId, bool ignorePagination = false);
        Task<IEnumerable<CallCenterReportModelDetail>> GenerateCallCenterHistoryDetailedReport(int orderId);
        /// <summary>
        /// Every filter after pageSize is optional, but the defaults differ: orderType uses -1, the
        /// id filters use 0, and orderNumber and shiftId use null. shiftId is a string here, while
        /// other shift-based members take an int.
        /// </summary>
        Task<ReportPaymentRoot> GenerateReportPayment(DateTime from, DateTime to, int currentPage, int pageSize, int orderType = -1, int tableId = 0, int workerCreatedId = 0, int workerClosedId = 0, int hallId = 0, string orderNumber = null, string shiftId = null, bool excludeWPO = false, bool skipPagination = false);
        Task<ReportOrderDetailDto> GenerateReportPaymentDetails(int orderId);
        /// <summary>
        /// With a dictionary, filter names and their parsing live in the implementation, so the
        /// compiler does not catch a mismatched key; the same shape recurs below.
        /// </summary>
        Task<CategoryReportRoot> GenerateReportByCategories(IDictionary<string, string> queries);
        /// <summary>
        /// Overloads the (shiftId, categoryId) version below, and both return ReportCategoryRoot.
        /// Here categoryId comes first, but there it comes second, so a call with two ints binds to
        /// the shift overload and must follow its order.
        /// </summary>
        Task<ReportCategoryRoot> GenerateCategoryDetailsReport(int categoryId, IDictionary<string, string> queries);
        Task<CategoryGroupedRoot> GenerateGroupedCategory(IDictionary<string, string> queries);
        Task<IEnumerable<CategoryReportModel>> GenerateReportCategoriesByShiftId(int shiftId);
        Task<List<ProductOrderedModel>> GenerateReportByProducts(DateTime from, DateTime to);
        Task<ReportCategoryRoot> GenerateCategoryDetailsReport(int shiftId, int categoryId);
        Task<WorkerReportModelData> GenerateWorkerReport(IDictionary<string, string> queries);
        Task<List<WorkerReportDetailModel>> GenerateWorkerDetailReport(int workerId, IDictionary<string, string> queries);
        Task<List<WorkerDetailGroupedDto>> GetWorkerDetailGrouped(int workerId, IDictionary<string, string> queries);
        Task<PaginationObjectWithTotal<ReportShiftModel>> GenerateShiftReport(DateTime from, DateTime to, int currentPage, int pageSize, bool ignorePagination = false);
        /// <summary>
        /// warehouseId sits between currentPage and pageSize, and skipPagination has no default, so
        /// positional int arguments must follow this exact order.
        /// </summary>
        Task<PaginationObjectWithTotal<ReportIngredient>> GenerateIngredientReport(DateTime from, DateTime to, int currentPage, int warehouseId, int pageSize, bool skipPagination);
        Task<PaginationObject<ReportIngredientDetailModel>> GenerateIngredientDetailReport(DateTime from, DateTime to, int currentPage, int pageSize, int ingredientId, int warehouseId);
        Task<PaginationDebtObject<ReportDebt>> GenerateDebtReport(ReportOrderDebtQuery reportOrderDebtQuery);
        Task<IEnumerable<ReportOrderType>> GetReportOrderByType(DateTime from, DateTime to);
        Task<PaginationObject<ReportWorkerShiftModel>> GetReportWorkerShift(DateTime from, DateTime to, int currentPage, int pageSize, string workerFio);
        Task<IEnumerable<FoodPointGrouped>> GetReportByFoodPoint(DateTime from, DateTime to);
        Task<PaginationObjectWithTotal<ReportOrderPerDay>> GetReportOrderPerDays(DateTime from, DateTime to, int currentPage, int pageSize);
        /// <summary>
        /// Takes a separate skip count alongside currentPage and pageSize; the signature does not
        /// show how they combine.
        /// </summary>
        Task<PaginationCourierObject<ReportCourierModel>> GetCouriersReport(DateTime from, DateTime to, int currentPage, int pageSize, int courierId, int workerId, int skip);
        Task<PaginationTableOrderObject<ReportTableOrderModel>> GetTableOrderReport(ReportTableQuery reportTableQuery);
        Task<PaginationCanceledObject<CanceledItemReportModel>> GetCanceledOrderItemsAndOrders(ReportCanceledQuery reportCanceledQuery);
        Task<PaginationPaymentTransactionObject<PaymentTransactionReport>> GetPaymentTransactions(DateTime from, DateTime to, int currentPage, int pageSize, int categoryId, int transactionType, bool skipPagination = false);
        Task<PaginationPaymentTransactionObject<ProviderTransactionReportDto>> GetProviderReport(DateTime from, DateTime to, int currentPage, int pageSize, int providerId);
        Task<ReportOverall> GetOverallReport(ReportOverallQuery reportOverallQuery);
        Task<IEnumerable<ProductCoefficientReportModel>> GetProductCoefficientReport(DateTime from, DateTime to, int workerId);
        /// <summary>
        /// Takes one start date and a DayOfWeek instead of a from/to range.
        /// </summary>
        Task<List<ReportProductsByDayOfWeek>> GetReportByProductsPerDayOfWeek(DateTime from, int categoryId, DayOfWeek dayOfWeek);
        Task<PaginationIncomeObject<IngredientIncomeDto>> GetIngredientIncomeReport(DateTime from, DateTime to, int currentPage, int pageSize, int categoryId, int warehouseId, bool ignorePagination);
        Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GenerateWorkerShiftReport2(DateTime from, DateTime to, int currentPage, int pageSize);
        Task<WorkerShiftTransactionDto> GetWorkerShiftDetail(int workerShiftId);
        Task<List<TransactionHistoryDto>> GetTransactionHistories(int transactionId);
        Task<PaginationPreOrderObject<PreOrderReport>> GetPreOrdersReport(DateTime from, DateTime to, int currentPage, int pageSize);
        Task<PreOrderOverallDto> GetPreOrdersOverallReport(DateTime from, DateTime to);
        Task<ReportPreOrderDetail> GetPreOrderDetail(int preOrderId);
        /// <summary>
        /// None of the filters has a default, so every call site supplies all of them in this
        /// order, including the ReportOrderStatus and ExternalOrderType enums.
        /// </summary>
        Task<OrderPagination> GenerateOrdersReport(DateTime from, DateTime to, int currentPage, int pageSize, int orderType, int workerCreatedId, int workerClosedId, ReportOrderStatus orderStatus, int hallId, int tableId, int paymentMethodId, string orderNumber, string shiftNumber, bool ewpo, bool onlyFiskal, bool ignorePagination, bool onlyCurrentShift, int productGroupId , ExternalOrderType externalOrderType, string externalName , bool hasDiscount , bool hasBonus);
        Task<IEnumerable<ReportByPaymentMethod>> GenerateByPaymentType(DateTime from, DateTime to);
        /// <summary>
        /// Dictionary-based counterpart of GenerateReportPayment, returning PaymentsPagination
        /// instead of ReportPaymentRoot.
        /// </summary>
        Task<PaymentsPagination> GenerateReportPaymentV2(IDictionary<string,string> query);
        Task<DebtDetailDto> GetReportDebt(int debtId);
        Task<ServiceItemGroupedPagination> GetGroupedService(DateTime from, DateTime to);
        Task<PaginationServiceObject<ReportServiceItemDto>> GetServiceItemReport(DateTime from, DateTime to, int currentPage, int pageSize, int serviceId);
        Task<ReportServiceItemDetailDto> GetServiceItemDetail(int serviceItemId);
        /// <summary>
        /// Takes a single date instead of a range, plus a PreOrderState and a sequence of ints
        /// named p.
        /// </summary>
        Task<IEnumerable<ReportPreOrderPerTimeInterval>> GetPreorderOverallPerTime(DateTime date, PreOrderState state, IEnumerable<int> p);
        Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GenerateIngredientsHistory(DateTime from, DateTime to, int currentPage, int pageSize, bool ignorePagination, string searchingString , int categoryId, int warehouseId);
        Task<IEnumerable<ReportIngredientHistoryDetailDto>> GenerateIngredientHistoryDetail(DateTime from, DateTime to, int ingredientId, int warehouseId);
        /// <summary>
        /// Unlike GenerateDebtReport, which takes a ReportOrderDebtQuery, this takes no date range
        /// and puts paging first. dueFilter defaults to DueFilterType.NoFilter, but onlyDebt must
        /// be given.
        /// </summary>
        Task<PaginationDebtObject<DebtDto>> GetDebtReport(int currentPage, int pageSize, string customerName, string customerPhoneNumber, bool onlyDebt , DueFilterType dueFilter= DueFilterType.NoFilter);
        Task<CustomerDebtDetailedDto> GetCustomerDebtData(int customerId);
        /// <summary>
        /// catId is a sequence, so several values can be passed at once, and a and b are plain ints
        /// passed alongside the period and view enums.
        /// </summary>
        Task<IEnumerable<ABCXYZResult>> GetABCXYZAnalizeReport(DateTime from, DateTime to, IEnumerable<int> catId, XYZVariationPeriod period, ABCXYZDView view, int a, int b);
        Task<PaginationObject<ReportOrderItemLabelGetDto>> GetLabels(IDictionary<string,string> queries);
    }
}
