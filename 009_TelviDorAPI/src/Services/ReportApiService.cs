/*
 * Wraps the reporting endpoints of a remote HTTP API. Each public method turns its arguments into
 * a relative URL under "report/" and passes it to the shared TelviDorHttpClient's generic
 * GetAsync, which yields the typed result. Some methods build the query string by hand with string
 * interpolation. Others pass a base path and a dictionary of filters to
 * QueryUtils.BuildQueryParameters. The only state is the client given to the constructor, so the
 * methods need no particular order of calls. Methods marked async await the client call; the
 * others return the client's task as it is.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.Shared.Models.ReportModels;

namespace TelviDor.API.Services
{
    public class ReportApiService : IReportApiService
    {
        /// <summary>
        /// The one shared dependency: every request in this class goes through its GetAsync, and
        /// the field is never reassigned after construction.
        /// </summary>
        private readonly TelviDorHttpClient _client;

        /// <summary>
        /// No null check is made here, so a null client only shows up later, as a
        /// NullReferenceException on the first report call.
        /// </summary>
        public ReportApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }


        /// <summary>
        /// The category id goes into the path, and all other filters come from the dictionary.
        /// Which keys reach the server therefore depends entirely on what the caller puts into
        /// queries.
        /// </summary>
        public async Task<ReportCategoryRoot> GenerateCategoryDetailsReport(int categoryId, IDictionary<string, string> queries)
        {
            var query = QueryUtils.BuildQueryParameters($"report/category/{categoryId}", queries);

            return await _client.GetAsync<ReportCategoryRoot>(query);
        }

        /// <summary>
        /// Both parameters are ints, with shift first and category second, while the URL puts the
        /// category before the shift. Swapping the arguments still compiles and asks for a
        /// different category and shift. The client's task is returned without being awaited.
        /// </summary>
        public Task<ReportCategoryRoot> GenerateCategoryDetailsReport(int shiftId, int categoryId)
        {
            var query = $"report/category/{categoryId}/shift/{shiftId}";

            return _client.GetAsync<ReportCategoryRoot>(query);
        }



        /// <summary>
        /// Uses the same report/category base as the overloads above but with no id, so the
        /// dictionary alone decides the filters.
        /// </summary>
        public async Task<CategoryReportRoot> GenerateReportByCategories(IDictionary<string, string> queries)
        {
            var query = QueryUtils.BuildQueryParameters("report/category", queries);

            return await _client.GetAsync<CategoryReportRoot>(query);
        }



        public async Task<CategoryGroupedRoot> GenerateGroupedCategory(IDictionary<string, string> queries)
        {
            // The base path is passed with its trailing slash, unlike report/labels and
            // report/worker/{workerId}/detail, which have none.
            var query = QueryUtils.BuildQueryParameters("report/category-grouped/", queries);

            return await _client.GetAsync<CategoryGroupedRoot>(query);
        }



        /// <summary>
        /// The bool flags are written through interpolation as "True" or "False". The order of keys
        /// in the URL differs from the parameter order: skipPagination follows workerCreatedId, and
        /// hallId comes before workerClosedId. When adding a parameter, add a matching key to the
        /// string as well, since nothing maps them automatically.
        /// </summary>
        public async Task<ReportPaymentRoot> GenerateReportPayment(
            DateTime from, 
            DateTime to,
            int currentPage, 
            int pageSize,
            int orderType = -1,
            int tableId = 0,
            int workerCreatedId = 0,
            int workerClosedId = 0,
            int hallId = 0,
            string orderNumber = null,
            string shiftId = null,
            bool excludeWPO = false,
            bool skipPagination = false)
        {
            // Null orderNumber or shiftId become empty values. The defaults of -1 and 0 are sent as
            // they are, not left out.
            var query =
                $@"report/payment/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&orderType={orderType}&tableId={tableId}&workerCreatedId={workerCreatedId}&skipPagination={skipPagination}&hallId={hallId}&workerClosedId={workerClosedId}&orderNumber={orderNumber}&shiftId={shiftId}&excludeWPO={excludeWPO}";

            return await _client.GetAsync<ReportPaymentRoot>(query);
        }

        /// <summary>
        /// Only the order id is sent, as a path segment. The result is a sequence of detail rows,
        /// not a single object.
        /// </summary>
        public async Task<IEnumerable<CallCenterReportModelDetail>> GenerateCallCenterHistoryDetailedReport(int orderId)
        {
            var query = $"report/call-center-detail/{orderId}";

            return await _client.GetAsync<IEnumerable<CallCenterReportModelDetail>>(query);
        }


        /// <summary>
        /// workerId is always written into the URL, so a 0 goes out as "0" rather than being left
        /// out. ignorePagination goes out as "True" or "False".
        /// </summary>
        public async Task<CallCenterReportModelRoot> GenerateCallCenterHistoryReport(DateTime from, DateTime to, int currentPage, int pageSize, int workerId, bool ignorePagination = false)
        {
            // from and to use the "yyyy/MM/dd HH:mm:ss" custom format with the separators quoted,
            // so the text does not depend on the thread culture. The 24-hour "HH" means 14:05 is sent as "14:05",
            // not "02:05". The space is sent unencoded.
            var query =
                $"report/call-center/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&workerId={workerId}&ignorePagination={ignorePagination}";

            return await _client.GetAsync<CallCenterReportModelRoot>(query);
        }



        /// <summary>
        /// GetWorkerDetailGrouped and GenerateWorkerDetailReport build on the same report/worker
        /// base, adding the worker id and a grouped or detail segment.
        /// </summary>
        public async Task<WorkerReportModelData> GenerateWorkerReport(IDictionary<string, string> queries)
        {
            var query = QueryUtils.BuildQueryParameters("report/worker/", queries);

            return await _client.GetAsync<WorkerReportModelData>(query);
        }

        public async Task<List<WorkerDetailGroupedDto>> GetWorkerDetailGrouped(int workerId, IDictionary<string, string> queries)
        {
            var query = QueryUtils.BuildQueryParameters($"report/worker/{workerId}/grouped/", queries);

            return await _client.GetAsync<List<WorkerDetailGroupedDto>>(query);
        }



        /// <summary>
        /// Requests the details of one order by id from report/order/{orderId}/detail. No dates or
        /// paging values are sent.
        /// </summary>
        public async Task<ReportOrderDetailDto> GenerateReportPaymentDetails(int orderId)
        {
            var query = $"report/order/{orderId}/detail";

            return await _client.GetAsync<ReportOrderDetailDto>(query);
        }

        public async Task<PaginationObjectWithTotal<ReportShiftModel>> GenerateShiftReport(
            DateTime from, 
            DateTime to, 
            int currentPage,
            int pageSize,
            bool ignorePagination = false)
        {
            // currentPage and pageSize are sent even when ignorePagination is true, so the URL
            // always carries all three values.
            var query = $"report/shift/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&ignorePagination={ignorePagination}";

            return await _client.GetAsync<PaginationObjectWithTotal<ReportShiftModel>>(query);
        }

        public async Task<PaginationObjectWithTotal<ReportIngredient>> GenerateIngredientReport(DateTime from, DateTime to, int warehouseId,
            int currentPage, int pageSize, bool ignorePagination)
        {
            // warehouseId comes last in the URL even though it is the third parameter. A 0 is sent
            // as "0" rather than omitted.
            var query = $"report/ingredient/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&ignorePagination={ignorePagination}&warehouseId={warehouseId}";

            return await _client.GetAsync<PaginationObjectWithTotal<ReportIngredient>>(query);
        }

        public async Task<PaginationObject<ReportIngredientDetailModel>> GenerateIngredientDetailReport(DateTime from, DateTime to, int currentPage,
            int pageSize, int ingredientId, int warehouseId)
        {
            // ingredientId appears twice, once as a path segment and once as a query key, with the
            // same value. For ingredientId 7 and warehouseId 2 the URL holds
            // ".../ingredient/7/detail/?...&ingredientId=7&warehouseId=2".
            var query = $"report/ingredient/{ingredientId}/detail/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&ingredientId={ingredientId}&warehouseId={warehouseId}";

            return await _client.GetAsync<PaginationObject<ReportIngredientDetailModel>>(query);
        }

        public async Task<List<WorkerReportDetailModel>> GenerateWorkerDetailReport(int workerId, IDictionary<string, string> queries)
        {
            // Unlike the grouped variant, this path has no trailing slash before the dictionary's
            // filters are joined to it.
            var query = QueryUtils.BuildQueryParameters($"report/worker/{workerId}/detail", queries);

            return await _client.GetAsync<List<WorkerReportDetailModel>>(query);
        }

        public async Task<PaginationObject<OrderFilterDTO>> FilterOrder(string orderNumber, int currentPage, int pageSize)
        {
            // Only the order number, page and page size are sent; this search has no date range.
            var query = $"report/filter-order/?orderNumber={orderNumber}&currentPage={currentPage}&pageSize={pageSize}";

            return await _client.GetAsync<PaginationObject<OrderFilterDTO>>(query);
        }

        public async Task<IEnumerable<ReportOrderType>> GetReportOrderByType(DateTime from, DateTime to)
        {
            // No slash separates the path from the "?", unlike most other report URLs here.
            var query = $"report/report-ordertype?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}";
            return await _client.GetAsync<IEnumerable<ReportOrderType>>(query);
        }

        public async Task<IEnumerable<FoodPointGrouped>> GetReportByFoodPoint(DateTime from, DateTime to)
        {
            // Only the date range is sent, and the result is a grouped sequence with no paging.
            var query = $"report/food-point-category-grouped?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}";

            return await _client.GetAsync<IEnumerable<FoodPointGrouped>>(query);
        }

        /// <summary>
        /// Because of the ?? fallback, a null workerFio is sent as an empty workerFio value. A name
        /// with a space, such as "A B", goes out as "A%20B".
        /// </summary>
        public async Task<PaginationObject<ReportWorkerShiftModel>> GetReportWorkerShift(DateTime from, DateTime to, int currentPage, int pageSize, string workerFio)
        {
            // workerFio is URL-escaped before it is inserted into the query.
            var query = $"report/worker-shift?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&workerFio={Uri.EscapeDataString(workerFio ?? string.Empty)}";

            return await _client.GetAsync<PaginationObject<ReportWorkerShiftModel>>(query);

        }

        public async Task<PaginationObjectWithTotal<ReportOrderPerDay>> GetReportOrderPerDays(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            var query = $"report/order/per-days/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}";

            return await _client.GetAsync<PaginationObjectWithTotal<ReportOrderPerDay>>(query);
        }

        /// <summary>
        /// skip is sent next to currentPage and pageSize. Neither value is derived from the other
        /// here; all three are passed through unchanged, so the caller has to keep them consistent.
        /// </summary>
        public async Task<PaginationCourierObject<ReportCourierModel>> GetCouriersReport(DateTime from, DateTime to, int currentPage, int pageSize, int courierId, int workerId, int skip)
        {
            var query = $"report/couriers/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&courierId={courierId}&workerId={workerId}&skip={skip}";

            return await _client.GetAsync<PaginationCourierObject<ReportCourierModel>>(query);
        }

        /// <summary>
        /// A null reportOrderDebtQuery throws when its From property is read, and that exception
        /// surfaces through the returned task.
        /// </summary>
        public async Task<PaginationDebtObject<ReportDebt>> GenerateDebtReport(ReportOrderDebtQuery reportOrderDebtQuery)
        {
            // The URL is joined from three interpolated strings. The "&" at the end of the first
            // piece and at the start of the third must stay, or two keys run together. PhoneNumber
            // is escaped, so a "+" in a number becomes "%2B" and is not read as a space; a null
            // phone becomes an empty value.
            var query = $"report/debt/?from={reportOrderDebtQuery.From:yyyy'/'MM'/'dd HH':'mm':'ss}&to={reportOrderDebtQuery.To:yyyy'/'MM'/'dd HH':'mm':'ss}&" +
                        $"currentPage={reportOrderDebtQuery.CurrentPage}&pageSize={reportOrderDebtQuery.PageSize}&phoneNumber={Uri.EscapeDataString(reportOrderDebtQuery.PhoneNumber ?? string.Empty)}" +
                        $"&workerId={reportOrderDebtQuery.WorkerId}&shiftNumber={reportOrderDebtQuery.ShiftNumber}&ignoreDate={reportOrderDebtQuery.IgnoreDate}&orderType={reportOrderDebtQuery.OrderType}";

            return await _client.GetAsync<PaginationDebtObject<ReportDebt>>(query);
        }

        public async Task<PaginationTableOrderObject<ReportTableOrderModel>> GetTableOrderReport(
            ReportTableQuery query)
        {
            // Paging is controlled here by the key usePagination, while most other methods use
            // ignorePagination or skipPagination. Keep each key name exactly as written when
            // editing.
            var filter = $"report/table-order/?from={query.From:yyyy'/'MM'/'dd HH':'mm':'ss}&to={query.To:yyyy'/'MM'/'dd HH':'mm':'ss}" +
                         $"&currentPage={query.CurrentPage}&pageSize={query.PageSize}&workerCreatedId={query.WorkerCreatedId}&workerClosedId={query.WorkerClosedId}&tableId={query.TableId}" +
                         $"&usePagination={query.UsePagination}&hallId={query.HallId}&shiftId={query.ShiftId}&ignoreDate={query.IgnoreDate}";

            return await _client.GetAsync<PaginationTableOrderObject<ReportTableOrderModel>>(filter);
        }

        public async Task<PaginationCanceledObject<CanceledItemReportModel>> GetCanceledOrderItemsAndOrders(ReportCanceledQuery query)
        {
            // Every filter on query is sent whatever its value, zeros included. reasonId and
            // withWriteoff come last.
            var filter = $"report/canceled-items/?from={query.From:yyyy'/'MM'/'dd HH':'mm':'ss}&to={query.To:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={query.CurrentPage}&pageSize={query.PageSize}" +
                         $"&ignorePagination={query.IgnorePagination}&ignoreDate={query.IgnoreDate}&shiftNumber={query.ShiftNumber}&orderType={query.OrderType}&workerId={query.WorkerId}" +
                         $"&reasonId={query.ReasonId}&withWriteoff={query.WithWriteoff}";

            return await _client.GetAsync<PaginationCanceledObject<CanceledItemReportModel>>(filter);
        }

        public async Task<PaginationPaymentTransactionObject<PaymentTransactionReport>> GetPaymentTransactions(DateTime from, DateTime to, int currentPage, int pageSize,
            int categoryId, int transactionType, bool skipPagination)
        {
            // categoryId and transactionType are plain ints and are sent as numbers.
            // skipPagination goes out as "True" or "False".
            var query = $"report/transaction/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&categoryId={categoryId}&transactionType={transactionType}&skipPagination={skipPagination}";

            return await _client.GetAsync<PaginationPaymentTransactionObject<PaymentTransactionReport>>(query);
        }

        public async Task<PaginationPaymentTransactionObject<ProviderTransactionReportDto>> GetProviderReport(DateTime from, DateTime to, int currentPage,
            int pageSize, int providerId)
        {
            // Unlike most methods here, from and to use a date-only format, so their time of day
            // is dropped: a from value at 18:30 is sent with only its year, month and day.
            var query = $"report/provider-transaction/?from={from:yyyy'/'MM'/'dd}&to={to:yyyy'/'MM'/'dd}&currentPage={currentPage}&pageSize={pageSize}&providerId={providerId}";

            return await _client.GetAsync<PaginationPaymentTransactionObject<ProviderTransactionReportDto>>(query);

        }

        public async Task<ReportOverall> GetOverallReport(ReportOverallQuery query)
        {
            // Strategy, ShiftId and OrderType are written in their default string form. No paging
            // keys are sent for this overall report.
            var filter = $"report/overall/?from={query.From:yyyy'/'MM'/'dd HH':'mm':'ss}&to={query.To:yyyy'/'MM'/'dd HH':'mm':'ss}&strategy={query.Strategy}&shiftId={query.ShiftId}&orderType={query.OrderType}";
                          
            return await _client.GetAsync<ReportOverall>(filter);
        }

        public async Task<IEnumerable<ProductCoefficientReportModel>> GetProductCoefficientReport(DateTime from, DateTime to, int workerId)
        {
            // workerId is sent even when it is 0; only the range and the worker filter reach the
            // server.
            var query = $"report/product-coefficient/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&workerId={workerId}";

            return await _client.GetAsync<IEnumerable<ProductCoefficientReportModel>>(query);
        }

        public Task<PaginationIncomeObject<IngredientIncomeDto>> GetIngredientIncomeReport(DateTime from, DateTime to, int currentPage, int pageSize,
            int categoryId, int warehouseId, bool ignorePagination)
        {
            // Uses the same date-only format as GetProviderReport, so a to value late in a day is
            // cut down to the day itself. The client's task is returned directly.
            var query = $"report/ingredient-income/?from={from:yyyy'/'MM'/'dd}&to={to:yyyy'/'MM'/'dd}&currentPage={currentPage}&pageSize={pageSize}&categoryId={categoryId}&ignorePagination={ignorePagination}&warehouseId={warehouseId}";

            return _client.GetAsync<PaginationIncomeObject<IngredientIncomeDto>>(query);
        }

        public async Task<List<ReportProductsByDayOfWeek>> GetReportByProductsPerDayOfWeek(DateTime from, int categoryId, DayOfWeek dayOfWeek)
        {
            // The start date goes under the key fromDate, not from, and has no time part.
            // dayOfWeek is interpolated as the enum name, so DayOfWeek.Monday is sent as "Monday",
            // not "1".
            var query = $"report/by-products-per-day-of-week/?fromDate={from:yyyy'/'MM'/'dd}&categoryId={categoryId}&dayOfWeek={dayOfWeek}";

            return await _client.GetAsync<List<ReportProductsByDayOfWeek>>(query);
        }

        public async Task<List<ProductOrderedModel>> GenerateReportByProducts(DateTime from, DateTime to)
        {
            var query = $"report/products/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}";

            return await _client.GetAsync<List<ProductOrderedModel>>(query);
        }

        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GenerateWorkerShiftReport2(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            var query = $"report/worker-shift2/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}";

            return await _client.GetAsync<PaginationWorkerShiftObject<GetWorkerShiftDto>>(query);
        }

        public async Task<WorkerShiftTransactionDto> GetWorkerShiftDetail(int workerShiftId)
        {
            // Shares the worker-shift2 path with GenerateWorkerShiftReport2, adding the shift id
            // and a detail segment.
            var query = $"report/worker-shift2/{workerShiftId}/detail";

            return await _client.GetAsync<WorkerShiftTransactionDto>(query);
        }

        public async Task<List<TransactionHistoryDto>> GetTransactionHistories(int transactionId)
        {
            // Shares the report/transaction base with GetPaymentTransactions but asks for the
            // history of a single transaction by id.
            var query = $"report/transaction/{transactionId}/history";

            return await _client.GetAsync<List<TransactionHistoryDto>>(query);
        }

        public async Task<PaginationPreOrderObject<PreOrderReport>> GetPreOrdersReport(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            var query = $"report/pre-order/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}";

            return await _client.GetAsync<PaginationPreOrderObject<PreOrderReport>>(query);
        }

        public async Task<ReportPreOrderDetail> GetPreOrderDetail(int preOrderId)
        {
            // The id comes before the pre-order segment here, the reverse of how the list path
            // report/pre-order/ is laid out.
            var query = $"report/{preOrderId}/pre-order/";

            return await _client.GetAsync<ReportPreOrderDetail>(query);
        }

        /// <summary>
        /// Every filter is sent on each call, with keys in mixed casing such as OrderType, status,
        /// HasDiscount and hasBonus, so keep the names exactly as written. shiftNumber is sent
        /// under the key ShiftId and ewpo under EWPO. orderStatus and externalOrderType are written
        /// in their default string form.
        /// </summary>
        public Task<OrderPagination> GenerateOrdersReport(
            DateTime from, 
            DateTime to,
            int currentPage, 
            int pageSize, 
            int orderType, 
            int workerCreatedId, 
            int workerClosedId,
            ReportOrderStatus orderStatus,
            int hallId,
            int tableId,
            int paymentMethodId,
            string orderNumber,
            string shiftNumber,
            bool ewpo,
            bool onlyFiskal,
            bool ignorePagination,
            bool onlyCurrentShift,
            int productGroupId,
            ExternalOrderType externalOrderType,
            string externalName,
            bool hasDiscount,
            bool hasBonus)
        {
            var query =
                $"report/orders/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}&OrderType={orderType}&WorkerCreatedId={workerCreatedId}" +
                $"&WorkerClosedId={workerClosedId}&status={orderStatus}&TableId={tableId}&HallId={hallId}&OrderNumber={orderNumber}&ShiftId={shiftNumber}&EWPO={ewpo}&onlyFiskal={onlyFiskal}" +
                $"&ignorePagination={ignorePagination}&paymentMethodId={paymentMethodId}&onlyCurrentShift={onlyCurrentShift}&productGroupId={productGroupId}" +
                $"&externalOrderType={externalOrderType}&externalName={externalName}&HasDiscount={hasDiscount}&hasBonus={hasBonus}";

            // Returned without await, so the caller receives the client's task itself.
            return _client.GetAsync<OrderPagination>(query);
        }

        public Task<IEnumerable<ReportByPaymentMethod>> GenerateByPaymentType(DateTime from, DateTime to)
        {
            // Only the date range is sent; the result is one row per payment method.
            var query = $"report/payment-method/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}";

            return _client.GetAsync<IEnumerable<ReportByPaymentMethod>>(query);
        }

        public async Task<PaymentsPagination> GenerateReportPaymentV2(IDictionary<string, string> queries)
        {
            // Dictionary-based payments query at report/payments/, a different path from
            // GenerateReportPayment's report/payment/.
            var query = QueryUtils.BuildQueryParameters("report/payments/", queries);
            return await _client.GetAsync<PaymentsPagination>(query);
        }

        public Task<DebtDetailDto> GetReportDebt(int debtId)
        {
            // Uses the same report/debt prefix as GenerateDebtReport, but with the debt id as a
            // path segment and no query string.
            var query = $"report/debt/{debtId}";

            return _client.GetAsync<DebtDetailDto>(query);
        }

        public Task<IEnumerable<CategoryReportModel>> GenerateReportCategoriesByShiftId(int shiftId)
        {
            // Uses the plural categories path, which is distinct from the singular report/category
            // routes above.
            var query = $"report/categories/shift/{shiftId}";

            return _client.GetAsync<IEnumerable<CategoryReportModel>>(query);
        }

        public Task<PaginationServiceObject<ReportServiceItemDto>> GetServiceItemReport(DateTime from, DateTime to, int currentPage, int pageSize, int serviceId)
        {
            // serviceId is a path segment placed before the query string; only the range and
            // paging follow it.
            var query = $"report/service/{serviceId}/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}&pageSize={pageSize}";

            return _client.GetAsync<PaginationServiceObject<ReportServiceItemDto>>(query);
        }

        public Task<ReportServiceItemDetailDto> GetServiceItemDetail(int serviceItemId)
        {
            var query = $"report/service-item/{serviceItemId}";

            return _client.GetAsync<ReportServiceItemDetailDto>(query);
        }

        public Task<ServiceItemGroupedPagination> GetGroupedService(DateTime from, DateTime to)
        {
            // Only the date range is sent; the response type is a paginated grouping, but no page
            // values are passed.
            var query = $"report/services/grouped/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}";

            return _client.GetAsync<ServiceItemGroupedPagination>(query);
        }

        public Task<PreOrderOverallDto> GetPreOrdersOverallReport(DateTime from, DateTime to)
        {
            // Sits under report/pre-order/ with an extra overall segment, and takes the same range
            // format as GetPreOrdersReport.
            var query = $"report/pre-order/overall/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}";

            return _client.GetAsync<PreOrderOverallDto>(query);
        }

        public async Task<IEnumerable<ReportPreOrderPerTimeInterval>> GetPreorderOverallPerTime(DateTime date, PreOrderState state, IEnumerable<int> p)
        {
            // The date goes out without a time, and state in its default string form.
            var query = $"report/pre-order/per-time/?date={date:yyyy'/'MM'/'dd}&state={state}";

            // Each id in p adds its own p key, so {3, 5} appends "&p=3&p=5", and an empty sequence
            // adds nothing. A null p throws inside foreach, and because this method is async, that
            // exception surfaces through its returned task.
            foreach (var o in p)
            {
                query += $"&p={o}";
            }

            return await _client.GetAsync<IEnumerable<ReportPreOrderPerTimeInterval>>(query);
        }

        /// <summary>
        /// categoryId and warehouseId come after the search value. Because the search text is
        /// escaped, characters such as "&amp;" in it cannot split the query.
        /// </summary>
        public Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GenerateIngredientsHistory(DateTime from, DateTime to, int currentPage, int pageSize, bool ignorePagination, string searchingString, int categoryId, int warehouseId)
        {
            // ignorePagination is sent under the key "skipPagination". searchingString is escaped,
            // and a null becomes an empty value.
            var query = $"report/ingredients-movement/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&currentPage={currentPage}" +
                        $"&pageSize={pageSize}&skipPagination={ignorePagination}&search={Uri.EscapeDataString(searchingString ?? string.Empty)}&categoryId={categoryId}&warehouseId={warehouseId}";

            return _client.GetAsync<PaginationIngredientMovementObject<ReportIngredientHistoryDto>>(query);
        }

        public Task<IEnumerable<ReportIngredientHistoryDetailDto>> GenerateIngredientHistoryDetail(DateTime from, DateTime to, int ingredientId, int warehouseId)
        {
            // Details for one ingredient in one warehouse over the range; no paging keys are sent.
            var query = $"report/ingredients-movement/detail/?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'ss}&ingredientId={ingredientId}&warehouseId={warehouseId}";

            return _client.GetAsync<IEnumerable<ReportIngredientHistoryDetailDto>>(query);
        }

        public Task<PaginationDebtObject<DebtDto>> GetDebtReport(int currentPage, int pageSize,
            string customerName, string customerPhoneNumber, bool onlyDebt, DueFilterType dueFilter = DueFilterType.All)
        {
            // dueFilter is cast to int, so it is sent as a number rather than in the string form
            // used for other typed values in this class. The phone number is escaped, and a null
            // phone becomes an empty value.
            var query = $"report/debts?name={customerName}&phone={Uri.EscapeDataString(customerPhoneNumber ?? string.Empty)}&onlyDebt={onlyDebt}&currentPage={currentPage}&pageSize={pageSize}&dueFilter={(int)dueFilter}";
            return _client.GetAsync<PaginationDebtObject<DebtDto>>(query);
        }

        public Task<CustomerDebtDetailedDto> GetCustomerDebtData(int customerId)
        {
            // The customer id is sent as the query key CustomerId rather than as a path segment.
            var query = $"report/debt/customer/?CustomerId={customerId}";

            return _client.GetAsync<CustomerDebtDetailedDto>(query);
        }

        public Task<IEnumerable<ABCXYZResult>> GetABCXYZAnalizeReport(DateTime from, DateTime to, IEnumerable<int> catId,
            XYZVariationPeriod period, ABCXYZDView view, int a, int b)
        {
            // Dates are sent without a time part, and period and view in their default string
            // form.
            var query = $"report/abzxyz/?from={from:yyyy'/'MM'/'dd}&to={to:yyyy'/'MM'/'dd}&period={period}&view={view}&a={a}&b={b}";

            // Each category id becomes a separate cat key, so {4, 9} appends "&cat=4&cat=9".
            // Because this method is not async, a null catId throws at the call itself rather than
            // inside a task.
            foreach (var i in catId)
            {
                query += $"&cat={i}";
            }

            return _client.GetAsync<IEnumerable<ABCXYZResult>>(query);
        }

        public async Task<PaginationObject<ReportOrderItemLabelGetDto>> GetLabels(IDictionary<string, string> queries)
        {
            // The path has no trailing slash before the dictionary's filters are joined to it.
            var url = QueryUtils.BuildQueryParameters("report/labels", queries);
            
            return await _client.GetAsync<PaginationObject<ReportOrderItemLabelGetDto>>(url);
        }
    }
}
