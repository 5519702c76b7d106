/*
 * Turns calls from the rest of the program into HTTP requests against the server's REST routes.
 * Each public method builds a relative route, adds query values or a body, and passes them to the
 * inherited GetRequestAsync, PostRequestAsync, PutRequestAsync or DeleteRequestAsync, then returns
 * that call's result. Some create and update calls go through two private wrappers instead. These
 * wrappers report unsuccessful results and ApiException failures through the OnErrorResponse event
 * and turn such an exception into a result object. The other calls hand the base method's result,
 * and any exception, straight back to the caller. The only state added here is that event.
 */
using TelviDor.API.Exceptions;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using System.Linq;
using System.Web;
using TelviDor.Shared.Models;
using Result = TelviDor.Shared.Responses.Result;
using Newtonsoft.Json.Linq;
using TelviDor.Shared.DTO.Loyalty;

namespace TelviDor.API
{
    /// <summary>
    /// The class declares no request helpers of its own, so calls written with base. and calls
    /// written without it reach the same inherited methods. The choice that changes behaviour is
    /// whether a method goes through MakePostRequestAsync or MakePutRequestAsync, or calls a base
    /// method directly.
    /// </summary>
    public class ApiClient : GenericApiClient, IApiClient
    {
        /// <summary>
        /// The HttpClient goes to the base constructor unchanged, and nothing else is set up here,
        /// so every method on one instance works through that same client.
        /// </summary>
        public ApiClient(HttpClient httpClient) : base(httpClient)
        {
        }
        /// <summary>
        /// Raised only inside MakePostRequestAsync and MakePutRequestAsync, with this client as
        /// sender and a message string as the argument. Methods that call the base request methods
        /// directly never raise it, whatever the server answers. With no subscribers, the
        /// null-conditional Invoke does nothing.
        /// </summary>
        public event EventHandler<string> OnErrorResponse;

        /// <summary>
        /// TRes needs a parameterless constructor so a result can be built when the request throws.
        /// TBody must also have one, which rules out anonymous objects as bodies on this path. Only
        /// ApiException is caught; any other exception type surfaces through the returned task.
        /// </summary>
        async Task<TRes> MakePostRequestAsync<TRes, TBody>(string endpoint, TBody body) where TBody : class, new() where TRes : class, IResult, new()
        {
            try
            {
                var res = await base.PostRequestAsync<TRes, TBody>(endpoint, body);
                // An unsuccessful answer is not turned into an exception. The caller still gets
                // the server's object and must check IsSuccess itself; the event only mirrors its
                // Message.
                if (!res.IsSuccess)
                {
                    OnErrorResponse?.Invoke(this, res.Message);
                }

                return res;
            }
            catch (ApiException ex)
            {
                // The event fires before the substitute result is built, so a subscriber sees the
                // failure even when the caller ignores the returned object.
                OnErrorResponse?.Invoke(this, ex.Message);
                // Only Message is set. IsSuccess and every other member keep whatever the TRes
                // parameterless constructor leaves them at.
                var r = new TRes { Message = ex.Message };

                return r;
            }
        }
        /// <summary>
        /// This follows the same flow as MakePostRequestAsync, but TBody has no new() constraint.
        /// That is what lets UpdateHallActiveStatus pass an anonymous object as the body through
        /// this wrapper.
        /// </summary>
        async Task<TRes> MakePutRequestAsync<TRes, TBody>(string endpoint, TBody body) where TRes : class, IResult, new() where TBody : class
        {
            try
            {
                var res = await base.PutRequestAsync<TRes, TBody>(endpoint, body);
                if (!res.IsSuccess)
                {
                    OnErrorResponse?.Invoke(this, res.Message);
                }

                return res;
            }
            catch (ApiException ex)
            {
                OnErrorResponse?.Invoke(this, ex.Message);
                var r = new TRes { Message = ex.Message };

                return r;
            }
        }

        /// <summary>
        /// Account creation and update both target the bare account route; only POST versus PUT
        /// tells the server which one to do. Both go through the wrappers, so their failures reach
        /// OnErrorResponse.
        /// </summary>
        public Task<Result> CreateNewAccount(AccountDto accountDto)
        {
            return MakePostRequestAsync<Result, AccountDto>("account", accountDto);
        }

        public Task<Result> UpdateAccount(AccountDto accountDto)
        {
            return MakePutRequestAsync<Result, AccountDto>("account", accountDto);
        }

        /// <summary>
        /// Uses the generic DeleteRequestAsync overload, so the answer is read as a Result. No
        /// wrapper is involved, so a failure raises no event and an ApiException reaches the
        /// caller.
        /// </summary>
        public Task<Result> DeleteAccount(int id)
        {
            return DeleteRequestAsync<Result>($"account/{id}");
        }

        public Task<Result<TransactionDto>> GetTransaction(int transactionId)
        {
            return GetRequestAsync<Result<TransactionDto>> ($"transaction/{transactionId}");
        }

        /// <summary>
        /// Cancelling is a DELETE on a cancel sub-route rather than on the transaction itself;
        /// transactionId 15 gives transaction/15/cancel.
        /// </summary>
        public Task<Result> CancelTransaction(int transactionId)
        {
            return DeleteRequestAsync<Result>($"transaction/{transactionId}/cancel");
        }

        /// <summary>
        /// The cashbox create and update share one route and differ in verb and DTO type: creation
        /// sends CreateShiftTransactionDto, while the update sends UpdateTransactionDto.
        /// </summary>
        public Task<Result> CreateCashboxTransaction(CreateShiftTransactionDto createShiftTransactionDto)
        {
            return MakePostRequestAsync<Result, CreateShiftTransactionDto>("transaction/cashbox", createShiftTransactionDto);
        }

        public Task<Result> UpdateCashboxTransaction(UpdateTransactionDto updateShiftTransactionDto)
        {
            return MakePutRequestAsync<Result, UpdateTransactionDto>("transaction/cashbox", updateShiftTransactionDto);
        }

        /// <summary>
        /// The default create and update send the same DTO type to the same route, so the verb
        /// alone decides between insert and change.
        /// </summary>
        public Task<Result> UpdateDefaultTransaction(CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto)
        {
            return MakePutRequestAsync<Result, CreateUpdateAccountTransactionDto>("transaction", createUpdateAccountTransactionDto);
        }

        public Task<Result> CreateDefaultTransaction(CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto)
        {
            return MakePostRequestAsync<Result, CreateUpdateAccountTransactionDto>("transaction", createUpdateAccountTransactionDto);
        }

        /// <summary>
        /// This is a plain GET with no wrapper, so an error is neither caught nor reported through
        /// OnErrorResponse.
        /// </summary>
        public Task<List<AccountDto>> GetAllAccounts()
        {
            return base.GetRequestAsync<List<AccountDto>>("account/all");
        }

        /// <summary>
        /// The date formats quote '/' and ':' so these characters appear literally. Unquoted, '/'
        /// and ':' would be replaced by the current culture's date and time separators. Every value
        /// other than Comment is inserted through its own ToString.
        /// </summary>
        public Task<PaginationObjectTransactionObject<TransactionDto>> GetTransactions(GetTransactionQuery q)
        {
            // The query is split across several literals for readability only; nothing is
            // inserted between one value and the following '&'. The Comment is URL-escaped, so
            // '&', '=' or '#' in it stay part of the value.
            var query = $"transaction?fromDate={q.FromDate:yyyy'/'MM'/'dd HH':'mm':'ss}&toDate={q.ToDate:yyyy'/'MM'/'dd HH':'mm':'ss}" +
                            $"&subCategoryId={q.SubCategoryId}&accountId={q.AccountId}&hasOrNotFilter={q.HasOrNotFilter}&comment={Uri.EscapeDataString(q.Comment ?? string.Empty)}" +
                            $"&currentPage={q.CurrentPage}&pageSize={q.PageSize}&categoryId={q.CategoryId}&ignorePagination={q.IgnorePagination}&workerShiftId={q.WorkerShiftId}" +
                          $"&tfilter={q.TFilter}&IncludeClosingWorkerShiftTransaction={q.IncludeClosingWorkerShiftTransaction}";

            return base.GetRequestAsync<PaginationObjectTransactionObject<TransactionDto>>(query);
        }

        public Task<Result<InitialData>> GetInitialData()
        {
            return base.GetRequestAsync<Result<InitialData>>("applicationsetting/initial2");
        }

        /// <summary>
        /// Settings updates sent through MakePutRequestAsync, such as this one, report failures
        /// through OnErrorResponse. UpdatePreOrderSetting further down calls the base
        /// PutRequestAsync directly and does not.
        /// </summary>
        public Task<Result> UpdateVCRSettings(VCRSetting vCRSetting)
        {
            return MakePutRequestAsync<Result, VCRSetting>("applicationsetting/vcr", vCRSetting);
        }

       

        public Task<VCRSetting> GetVCRSettings()
        {
            return GetRequestAsync<VCRSetting>("applicationsetting/vcr");
        }

        public Task<VCRSetting> GetActiveVCRSetting()
        {
            return GetRequestAsync<VCRSetting>("applicationsetting/vcr/active");
        }

        /// <summary>
        /// The read and write shapes differ: the update sends ApplicationSettingDto, while
        /// GetApplicationSetting returns the ApplicationSetting type, so a value read cannot be
        /// passed back unchanged.
        /// </summary>
        public Task<Result> UpdateApplicationSetting(ApplicationSettingDto applicationSetting)
        {
            return MakePutRequestAsync<Result, ApplicationSettingDto>("applicationsetting/app", applicationSetting);
        }

        public Task<ApplicationSetting> GetApplicationSetting()
        {
            return base.GetRequestAsync<ApplicationSetting>("applicationsetting/app");
        }

        public Task<Result> UpdateTelegramSetting(TelegramSetting telegramSetting)
        {
            // The this. qualifier changes nothing; it resolves to the same private wrapper as the
            // unqualified calls.
            return this.MakePutRequestAsync<Result, TelegramSetting>("applicationsetting/telegram", telegramSetting);
        }

        public Task<TelegramSetting> GetTelegramSetting()
        {
            return base.GetRequestAsync<TelegramSetting>("applicationsetting/telegram");
        }

        public Task<Result> UpdateKitchenPrinterSetting(PrinterKitchenSetting printerKitchenSetting)
        {
            return MakePutRequestAsync<Result, PrinterKitchenSetting>("applicationsetting/printer-kitchen", printerKitchenSetting);
        }

        public Task<PrinterKitchenSetting> GetPrinterKitchenSetting()
        {
            return base.GetRequestAsync<PrinterKitchenSetting>("applicationsetting/printer-kitchen");
        }

        public Task<SynchronizationSetting> GetSynchronizationSetting()
        {
            return base.GetRequestAsync<SynchronizationSetting>("applicationsetting/synchronization");
        }

        /// <summary>
        /// As with the application setting, the read returns SynchronizationSetting while the
        /// update sends SynchronizationSettingDto.
        /// </summary>
        public Task<Result> UpdateSynchronizationSetting(SynchronizationSettingDto synchronizationSettingDto)
        {
            return MakePutRequestAsync<Result, SynchronizationSettingDto>("applicationsetting/synchronization", synchronizationSettingDto);
        }

        public Task<ApplicationGlobalSettingDto> GetApplicationGlobalSetting()
        {
            return base.GetRequestAsync<ApplicationGlobalSettingDto>("applicationsetting/global");
        }

        public Task<ApplicationMainSettingDto> GetMainApplicationSetting()
        {
            return base.GetRequestAsync<ApplicationMainSettingDto>("applicationsetting/main");
        }

        public Task<IEnumerable<VCRDevice>> GetVCRDevices()
        {
            return base.GetRequestAsync<IEnumerable<VCRDevice>>("applicationsetting/vcr/all");
        }

        public Task<PreOrderSetting> GetPreOrderSetting()
        {
            return base.GetRequestAsync<PreOrderSetting>("applicationsetting/pre-order/");
        }

        /// <summary>
        /// Both pre-order setting calls use the route with its trailing slash. This update goes
        /// straight to the base PutRequestAsync, so an ApiException is not caught here and no event
        /// is raised.
        /// </summary>
        public Task<Result> UpdatePreOrderSetting(PreOrderSetting preOrderSetting)
        {
            return base.PutRequestAsync<Result, PreOrderSetting>("applicationsetting/pre-order/", preOrderSetting);
        }

        public Task<IEnumerable<BackgroundAndForegroundColorDto>> GetKitchenUISetting()
        {
            return GetRequestAsync<IEnumerable<BackgroundAndForegroundColorDto>>("applicationsetting/kitchen-ui/");
        }

        public Task<IEnumerable<BackgroundAndForegroundColorDto>> GetDistributionUISetting()
        {
            return GetRequestAsync<IEnumerable<BackgroundAndForegroundColorDto>>("applicationsetting/distributtion-ui/");
        }

        /// <summary>
        /// UI colour updates use POST, not PUT. The whole collection travels as one body, so each
        /// call sends the full set rather than single entries.
        /// </summary>
        public Task<Result> UpdateKitchenUISetting(IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos)
        {
            return PostRequestAsync<Result, IEnumerable<BackgroundAndForegroundColorDto>>("applicationsetting/kitchen-ui", backgroundAndForegroundColorDtos);
        }

        public Task<Result> UpdateDistributionUISetting(IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos)
        {
            return PostRequestAsync<Result, IEnumerable<BackgroundAndForegroundColorDto>>("applicationsetting/distributtion-ui", backgroundAndForegroundColorDtos);
        }

        public Task<Result> ResyncPrinter()
        {
            // The body is null, so the route alone names the action. PullQrchikSetting,
            // StartBatchUpdating, SynchronizeMP, DuplicateMP, UploadMxiks, SynchronizeReasons and
            // MigrateWorkerShift follow the same pattern.
            return PostRequestAsync<Result, object>("applicationsetting/resync-printer", null);
        }

        public Task<Result<EvnovikQrPaymentDto>> GetEvnovikQrPaymentData()
        {
            return GetRequestAsync<Result<EvnovikQrPaymentDto>>("applicationsetting/qr-payment");
        }

        public Task<TasnifSetting> GetTasnifSetting()
        {
            return GetRequestAsync<TasnifSetting>("applicationsetting/tasnif");
        }

        public Task<Result> UpdateTasnifSetting(TasnifSetting setting)
        {
            return MakePutRequestAsync<Result, TasnifSetting>("applicationsetting/tasnif", setting);
        }

        public Task<StopListSetting> GetStopListSetting()
        {
            return GetRequestAsync<StopListSetting>("applicationsetting/stoplist");
        }
        public Task<Result> UpdateStopListSetting(StopListSetting setting)
        {
            return MakePutRequestAsync<Result, StopListSetting>("applicationsetting/stoplist", setting);
        }

        public async Task<QrchikSetting> GetQrchikSetting()
        {
            return await GetRequestAsync<QrchikSetting>("applicationsetting/qrchik");
        }

        public Task<Result<QrchikSetting>> PullQrchikSetting()
        {
            // Although this is a POST with no body, the settings come back inside
            // Result<QrchikSetting>, so the caller reads the pulled values from the response.
            return PostRequestAsync<Result<QrchikSetting>, object>("applicationsetting/qrchik/pull", null);
        }

        public async Task<Result> UpdateQrchikSetting(QrchikSetting qrchik)
        {
            // The update is a POST to the same route that GetQrchikSetting reads with GET.
            return await PostRequestAsync<Result, QrchikSetting>("applicationsetting/qrchik", qrchik);
        }

        /// <summary>
        /// searchingString is URL-escaped; null produces an empty "searchingString=" value.
        /// </summary>
        public Task<PaginationObject<UnitType>> Get(int currentPage, int pageSize, string searchingString = null)
        {
            // For example, Get(2, 20, "a b") requests
            // UnitType/?currentPage=2&pageSize=20&searchingString=a%20b, because EscapeDataString
            // writes the space as %20.
            return GetRequestAsync<PaginationObject<UnitType>>($"UnitType/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}");
        }

        public Task<bool> DeleteUnitType(UnitType model)
        {
            // Only model.Id is used. The method is not async, so a null model throws
            // NullReferenceException at the call, before any task exists. The non-generic
            // DeleteRequestAsync overload yields a bool rather than a Result.
            return base.DeleteRequestAsync($"UnitType/{model.Id}/");
        }

        public Task<Result> UpdateUnitType(UnitType model)
        {
            return MakePutRequestAsync<Result, UnitType>("UnitType", model);
        }

        public Task<Result> CreateUnitType(UnitType model)
        {
            return MakePostRequestAsync<Result, UnitType>("UnitType", model);
        }

        public Task<bool> Delete(UnitType model)
        {
            // Forwards to DeleteUnitType, so both entry points share one route and one result
            // type.
            return DeleteUnitType(model);
        }

        public Task<IEnumerable<UnitType>> GetAllUnitTypes()
        {
            return base.GetRequestAsync<IEnumerable<UnitType>>("UnitType/all");
        }

        public Task<Result<WorkerOrderProgress>> GetProgress(int workerId)
        {
            return base.GetRequestAsync<Result<WorkerOrderProgress>>($"workerPercentage/progress/{workerId}");
        }

        public Task<WorkerPercentSetting> GetSetting()
        {
            return base.GetRequestAsync<WorkerPercentSetting>($"workerPercentage/setting");
        }

        public Task<Result> UpdateSetting(WorkerPercentSetting workerPercentSetting)
        {
            // Goes through MakePutRequestAsync, so a failed update of the percentage setting is
            // also reported through OnErrorResponse.
            return MakePutRequestAsync<Result, WorkerPercentSetting>("workerPercentage/setting", workerPercentSetting);
        }

        /// <summary>
        /// For example, excludeHallsIdList {3, 7} with h 600 and w 800 gives
        /// hall/halls-and-tables?h=600&amp;w=800&amp;hid=3&amp;hid=7.
        /// </summary>
        public Task<IEnumerable<HallAndTableDTO>> GetHallAndTableDTOs(IEnumerable<int> excludeHallsIdList, int h, int w)
        {
            var query = $"hall/halls-and-tables?h={h}&w={w}";
            // Each excluded id adds its own hid pair, so the key repeats. An empty sequence leaves
            // only h and w. A null sequence throws when foreach starts, which happens at the call,
            // since the method is not async.
            foreach (var id in excludeHallsIdList)
            {
                query += $"&hid={id}";
            }
            return GetRequestAsync<IEnumerable<HallAndTableDTO>>(query);
        }

        public Task<IEnumerable<Hall>> GetAllHalls()
        {
            return GetRequestAsync<IEnumerable<Hall>>("hall/all");
        }

        public Task<IEnumerable<HallDisplayDto>> GetAllHallsWithTables()
        {
            return GetRequestAsync<IEnumerable<HallDisplayDto>>("hall/all/tables");
        }

        /// <summary>
        /// This is implemented explicitly because the public Get above has the same parameter list
        /// and serves UnitType. C# cannot overload by return type alone, so this Hall version is
        /// reachable only through an IGetApiService&lt;Hall&gt; reference.
        /// </summary>
        Task<PaginationObject<Hall>> IGetApiService<Hall>.Get(int currentPage, int pageSize, string searchingString)
        {
            return GetRequestAsync<PaginationObject<Hall>>($"Hall/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}");
        }

        /// <summary>
        /// Reachable only through IDeleteApiService&lt;Hall&gt;. It sends the same DELETE as
        /// DeleteHall but reads the answer as a bool instead of a Result.
        /// </summary>
        Task<bool> IDeleteApiService<Hall>.Delete(Hall hall)
        {
            return base.DeleteRequestAsync($"hall/{hall.Id}");
        }

        public Task<Result> CreateHall(Hall hall)
        {
            return MakePostRequestAsync<Result, Hall>("hall", hall);
        }

        public Task<Result> UpdateHall(Hall hall)
        {
            return MakePutRequestAsync<Result, Hall>("hall", hall);
        }

        public Task<Result> DeleteHall(int hallId)
        {
            // The same route as the interface Delete, but the generic overload returns the
            // server's Result.
            return base.DeleteRequestAsync<Result>($"hall/{hallId}");
        }

        public Task<Result> UpdateHallActiveStatus(int hallId, bool isActive)
        {
            // The anonymous body gets a single member named isActive, taken from the parameter
            // name, so renaming the parameter changes the member name that is sent.
            return MakePutRequestAsync<Result, object>($"hall/{hallId}/Active", new { isActive });
        }

        public async Task<CustomerScreenSettingDto> GetScreenSetting()
        {
            return await base.GetRequestAsync<CustomerScreenSettingDto>("CustomerScreen");
        }

        public async Task<Result> UpdateScreenSetting(UpdateCustomerScreenSettingDto updateCustomerScreenSettingDto)
        {
            // The customer screen setting is read with GET and written with POST on the same
            // route, and the write does not use the wrappers.
            return await base.PostRequestAsync<Result, UpdateCustomerScreenSettingDto>("CustomerScreen", updateCustomerScreenSettingDto);
        }

        public async Task<List<SuggestionComment>> GetAllSuggestionComments()
        {
            return await base.GetRequestAsync<List<SuggestionComment>>("suggestionComment/all");
        }

        public async Task<Result> CreateSuggestionComment(SuggestionComment suggestionComment)
        {
            return await base.PostRequestAsync<Result, SuggestionComment>("suggestionComment", suggestionComment);
        }

        public async Task<Result> UpdateSuggestionComment(SuggestionComment suggestionComment)
        {
            // Suggestion comment writes call the base methods directly, so their failures never
            // reach OnErrorResponse.
            return await base.PutRequestAsync<Result, SuggestionComment>("suggestionComment", suggestionComment);
        }

        public async Task<bool > DeleteSuggestionComment(int id)
        {
            // This uses the non-generic overload, which returns a bool; the route ends in a slash,
            // like DeleteUnitType.
            return await base.DeleteRequestAsync($"suggestionComment/{id}/");
        }

        public Task<IEnumerable<GetServiceDto>> GetAllServices()
        {
            return GetRequestAsync<IEnumerable<GetServiceDto>>("service/all");
        }

        public Task<IEnumerable<DesktopServiceDto>> GetDektopServices()
        {
            return GetRequestAsync<IEnumerable<DesktopServiceDto>>("service/desktop");
        }

        public Task<PaginationObject<GetServiceDto>> GetServices(int currentPage, int pageSize, string searchingString)
        {
            // A null searchingString is sent as an empty value, so the key is always present in
            // the query.
            return GetRequestAsync<PaginationObject<GetServiceDto>>($"service?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}");
        }

        public Task<Result> CreateService(ServiceRequestDto serviceDto)
        {
            return base.PostRequestAsync<Result, ServiceRequestDto>("service", serviceDto);
        }

        public Task<Result> UpdateService(ServiceRequestDto serviceDto)
        {
            return base.PutRequestAsync<Result, ServiceRequestDto>("service", serviceDto);
        }

        public Task<bool> DeleteService(int id)
        {
            // Service deletion reports a bool, while DeleteTariff below returns a Result, because
            // they use different DeleteRequestAsync overloads.
            return base.DeleteRequestAsync($"service/{id}");
        }

        public Task<IEnumerable<TariffDto>> GetAllTariffs()
        {
            return GetRequestAsync<IEnumerable<TariffDto>>("tariff/all");
        }

        public Task<PaginationObject<TariffDto>> GetTariffs(int currentPage, int pageSize, string searchingString)
        {
            return GetRequestAsync<PaginationObject<TariffDto>>($"tariff?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}");
        }

        public Task<Result> CreateTariff(TariffDto tariffDto)
        {
            // Tariffs are created with TariffDto but updated with UpdateTariffDto, so the two
            // calls send different shapes to the same route.
            return PostRequestAsync<Result, TariffDto>("tariff", tariffDto);
        }

        public Task<Result> UpdateTariff(UpdateTariffDto tariffDto)
        {
            return PutRequestAsync<Result, UpdateTariffDto>("tariff", tariffDto);
        }

        public Task<Result> DeleteTariff(int id)
        {
            return DeleteRequestAsync<Result>($"tariff/{id}");
        }

        public Task<RateScheduleDto> GetServiceRateSchedule(int serviceId)
        {
            return GetRequestAsync<RateScheduleDto>($"service/{serviceId}/schedule");
        }

        public Task<IEnumerable<TariffModificationDto>> GetTariffModifications(int tariffId)
        {
            return GetRequestAsync<IEnumerable<TariffModificationDto>>($"tariff/{tariffId}/modifications");
        }

        public Task<Result> UpdateIntervals(IntervalUpdatingRequest intervalUpdatingRequest)
        {
            // The route takes OrderId from the request, so it must be set before the call. OrderId
            // 12 gives order/12/service/intervals, and the whole request object is sent as the
            // body as well.
            return PutRequestAsync<Result, IntervalUpdatingRequest>($"order/{intervalUpdatingRequest.OrderId}/service/intervals", intervalUpdatingRequest);
        }

        public Task<Result<PreOrderResponse>> CreatePreOrder(PreOrderRequestDto preOrder)
        {
            return PostRequestAsync<Result<PreOrderResponse>, PreOrderRequestDto>("preorder", preOrder);
        }

        public Task<List<PreOrderDisplayDto>> GetActivePreOrders()
        {
            return GetRequestAsync<List<PreOrderDisplayDto>>("preorder/active");
        }

        public Task<PreOrderGetDto> GetPreOrder(int id)
        {
            return GetRequestAsync<PreOrderGetDto>($"preorder/{id}");
        }

        public Task<Result<PreOrderResponse>> UpdatePreOrder(PreOrderRequestDto preOrder)
        {
            return PutRequestAsync<Result<PreOrderResponse>, PreOrderRequestDto>("preorder", preOrder);
        }

        public Task<Result> CancelPreOrder(CancelPreOrderRequest cancelPreOrderRequest)
        {
            // The pre-order id is read from the request for the route, and the same request object
            // goes as the body.
            return PutRequestAsync<Result, CancelPreOrderRequest> ($"preorder/{cancelPreOrderRequest.Id}/cancel", cancelPreOrderRequest);
        }

        public Task<Result<PreOrderPostponeResultDto>> PostponePreOrder(int id)
        {
            // The id appears twice, in the route and as the bare int body; id 8 sends PUT
            // preorder/8/postpone with 8 as the body.
            return PutRequestAsync<Result<PreOrderPostponeResultDto>, int>($"preorder/{id}/postpone", id);
        }

        public Task<Result> AcceptPreOrder(int preOrderId)
        {
            // This follows the same pattern as PostponePreOrder: the id goes in both the route and
            // the body.
            return PutRequestAsync<Result, int>($"preorder/{preOrderId}/accept", preOrderId);
        }

        public Task<Result> UpdateTerminal(Terminal terminal)
        {
            return PutRequestAsync<Result, Terminal>("terminal", terminal);
        }

        public Task<List<GetTerminalDto>> GetTerminals()
        {
            return GetRequestAsync<List<GetTerminalDto>>("terminal/all");
        }

        public Task<GetTerminalContainerDto> GetTerminalContainer()
        {
            return GetRequestAsync<GetTerminalContainerDto>("terminal/container");
        }

        public Task<Result> RegisterOrUpdateTerminal(TerminalInfoDto terminalInfoDto)
        {
            // A single POST covers both registration and update; the server decides which applies.
            return PostRequestAsync<Result, TerminalInfoDto>("terminal/register-or-update", terminalInfoDto);
        }

        public async Task<Result<ClientPatchLoadedInfo>> GetZipUpdate()
        {
            return await GetRequestAsync<Result<ClientPatchLoadedInfo>>("terminalUpdater/check");
        }

        public async Task<Result> ReportUpdateStage(TerminalUpdateStageRequest terminalUpdateStageRequest)
        {
            return await PutRequestAsync<Result, TerminalUpdateStageRequest>("terminalUpdater/report-updated", terminalUpdateStageRequest);
        }

        public async Task<Result<ClientPatchLoadedInfo>> CheckKdsUpdate()
        {
            return await GetRequestAsync<Result<ClientPatchLoadedInfo>>("terminalUpdater/kds/check");
        }

        public async Task<Result<ClientPatchLoadedInfo>> GetRequiredUpdaterInfoAsync(string currentVersion)
        {
            return await GetRequestAsync<Result<ClientPatchLoadedInfo>>("terminalUpdater/updater/check");
        }

        public async Task<Result> StartBatchUpdating()
        {
            // This route is written terminalupdater in lower case, while the other updater calls
            // use terminalUpdater; whether the server treats them alike depends on its routing.
            return await PostRequestAsync<Result, object>("terminalupdater/batch-update", null);
        }

        public Task<IEnumerable<MPGroupDto>> GetMarketPlaceGroups()
        {
            return GetRequestAsync<IEnumerable<MPGroupDto>>("markertPlace/group/all");
        }

        public Task<IEnumerable<MPCategoryDto>> GetMarketPlaceCategories(int marketplaceId)
        {
            return GetRequestAsync<IEnumerable<MPCategoryDto>>($"markertPlace/category?marketplaceId={marketplaceId}");
        }

        public Task<IEnumerable<MPProductDto>> GetMarketPlaceProducts(int marketplaceId)
        {
            return GetRequestAsync<IEnumerable<MPProductDto>>($"markertPlace/product?marketplaceId={marketplaceId}");
        }

        public Task<IEnumerable<MPProductModifierGroupDto>> GetMarketPlaceModifierGroups(int marketplaceId)
        {
            return GetRequestAsync<IEnumerable<MPProductModifierGroupDto>>($"markertPlace/modifier-group?marketplaceId={marketplaceId}");
        }

        public Task<Result> CreateMakertPlaceGroup(MPGroupDto mPGroupDto)
        {
            // Marketplace creates post to a plain route, while updates and deletes put the item id
            // in the route, such as markertPlace/5/group.
            return PostRequestAsync<Result, MPGroupDto>("markertPlace/group", mPGroupDto);
        }

        public Task<IEnumerable<MPProductDto>> GetModifierProductWithEmptyGroup(int marketplaceId, int exceptMeId)
        {
            // Both exceptMeId and marketplaceId are always sent as query values; neither is
            // optional here.
            return GetRequestAsync<IEnumerable<MPProductDto>>($"markertPlace/product/empty-group?exceptMeId={exceptMeId}&marketplaceId={marketplaceId}");
        }

        public Task<Result> UpdateMakertPlaceGroup(MPGroupDto mPGroupDto)
        {
            return PutRequestAsync<Result, MPGroupDto>($"markertPlace/{mPGroupDto.Id}/group", mPGroupDto);
        }

        public Task<Result> DeleteMakertPlaceGroup(int id)
        {
            return DeleteRequestAsync<Result>($"markertPlace/{id}/group");
        }

        public Task<MPGroupMenu> GetMarkertPlaceGroupDetail(int id)
        {
            return GetRequestAsync<MPGroupMenu>($"markertPlace/{id}/group/detail");
        }

        public Task<MPCategoryDto> CreateMarketPlaceCategory(MPCategoryDto mPCategoryDto)
        {
            // Category, product, modifier group and modifier creation return the created DTO
            // itself rather than a Result, so the caller receives the server's copy.
            return PostRequestAsync<MPCategoryDto, MPCategoryDto>("markertPlace/category", mPCategoryDto);
        }

        public Task<Result> UpdateMarketPlaceCategory(MPCategoryDto mPCategoryDto)
        {
            // The route id comes from the DTO, so Id must be set on the object before an update is
            // sent.
            return PutRequestAsync<Result, MPCategoryDto>($"markertPlace/{mPCategoryDto.Id}/category", mPCategoryDto);
        }

        public Task<Result> DeleteMarketPlaceCategory(int id)
        {
            return DeleteRequestAsync<Result>($"markertPlace/{id}/category");
        }

        public Task<MPProductDto> CreateMarketPlaceProduct(MPProductDto mPProductDto)
        {
            return PostRequestAsync<MPProductDto, MPProductDto>("markertPlace/product", mPProductDto);
        }

        public Task<Result> UpdateMarketPlaceProduct(MPProductDto mPProductDto)
        {
            return PutRequestAsync<Result, MPProductDto>($"markertPlace/{mPProductDto.Id}/product", mPProductDto);
        }

        public Task<Result> DeleteMarketPlaceProduct(int id)
        {
            return DeleteRequestAsync<Result>($"markertPlace/{id}/product");
        }

        public Task<MPProductModifierGroupDto> CreateMarketPlaceModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto)
        {
            return PostRequestAsync<MPProductModifierGroupDto, MPProductModifierGroupDto>("markertPlace/modifier-group", mPProductModifierGroupDto);
        }

        public Task<Result> UpdateMarketPlaceModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto)
        {
            return PutRequestAsync<Result, MPProductModifierGroupDto>($"markertPlace/{mPProductModifierGroupDto.Id}/modifier-group", mPProductModifierGroupDto);
        }

        public Task<Result> DeleteMarketPlaceModifierGroup(int id)
        {
            return this.DeleteRequestAsync<Result>($"markertPlace/{id}/modifier-group");
        }

        public Task<MPProductModifierDto> CreateMarketPlaceModifier(MPProductModifierDto mPProductModifierDto)
        {
            return PostRequestAsync<MPProductModifierDto, MPProductModifierDto>("markertPlace/modifier",mPProductModifierDto);
        }

        public Task<Result> UpdateMarkerPlaceModifier(MPProductModifierDto mPProductModifierDto)
        {
            return PutRequestAsync<Result, MPProductModifierDto>($"markertPlace/{mPProductModifierDto.Id}/modifier", mPProductModifierDto);
        }

        public Task<Result> DeleteMarkerPlaceModifier(int id)
        {
            return DeleteRequestAsync<Result>($"markertPlace/{id}/modifier");
        }

        public Task<Result> SynchronizeMP(int id)
        {
            return PostRequestAsync<Result, object>($"markertPlace/{id}/sync", null);
        }

        public Task<IEnumerable<GetProductDto>> GetModifierRelatedProducts()
        {
            return GetRequestAsync<IEnumerable<GetProductDto>>("markertPlace/modifier/related-products");
        }

        public async Task<Result> DuplicateMP(int id)
        {
           // The marketplace id travels only in the route; the POST carries a null body.
           return await PostRequestAsync<Result, object>($"markertPlace/{id}/duplicate", null);
        }

        public Task<IEnumerable<IngredientWarehouse>> GetWarehouses()
        {
            return GetRequestAsync<IEnumerable<IngredientWarehouse>>("warehouse/all");
        }

        public Task<PaginationObjectWithTotal<UnionedWarehousesDto>> GetIngredientWarehouses(int currentPage, int pageSize,int categoryId,int warehouseId = 0, bool hasLowStock = false, string searchingString = null,bool skipPagination = false)
        {
            // Every parameter is always written out. With the defaults, the query ends in
            // &skipPagination=False&categoryId=5&hasLowStock=False&warehouseId=0 for categoryId 5,
            // because bools print as True or False.
            var query = $"warehouse/ingredient/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}&skipPagination={skipPagination}&categoryId={categoryId}&hasLowStock={hasLowStock}&warehouseId={warehouseId}";
            return GetRequestAsync<PaginationObjectWithTotal<UnionedWarehousesDto>>(query);
        }

        public Task<IEnumerable<IngredienWarehouseCountDto>> GetWarehouseCurrentRemainder(int warehoseId)
        {
            return GetRequestAsync<IEnumerable<IngredienWarehouseCountDto>>($"warehouse/{warehoseId}/current-remainder");
        }

        public Task<Result> ManageSemiProduct(SemiProductContainerDto semiProductCreationDto)
        {
            // The whole semi-product container travels in one POST; this client splits nothing
            // into separate calls.
            return PostRequestAsync<Result, SemiProductContainerDto>("semiProductCreation", semiProductCreationDto);
        }

        public Task<Result> CancelSemiProductsCreation(SemiProductDeleteRequest semiProductDeleteRequest)
        {
            // The creation id for the route is read from the request, which is also sent as the
            // body.
            return PutRequestAsync<Result, SemiProductDeleteRequest>($"semiProductCreation/{semiProductDeleteRequest.SemiProductCreationId}/cancel", semiProductDeleteRequest);
        }

        public Task<PaginationObject<SemiProductDisplayDto>> GetSemiProductCreations(IEnumerable<int> idList, DateTime from, DateTime to, int currentPage, int pageSize, string searchingString)
        {
            // Only the date part is formatted, so any time of day on from or to is dropped. The
            // separators are quoted so that they appear literally.
            var sb = new StringBuilder($"SemiProductCreation/?from={from:yyyy'/'MM'/'dd}&to={to:yyyy'/'MM'/'dd}&currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}");
            foreach (var id in idList)
            {
                // Each id adds its own id pair. For example, idList {4, 9} appends &id=4&id=9, and
                // an empty list appends nothing.
                sb.Append($"&id={id}");
            }
            var query = sb.ToString();
            return GetRequestAsync<PaginationObject<SemiProductDisplayDto>>(query);
        }

        public Task<IEnumerable<Warehouse>> GetAllWarehouses()
        {
            // This reads the same warehouse/all route as GetWarehouses, but deserializes it as
            // Warehouse rather than IngredientWarehouse.
            return GetRequestAsync<IEnumerable<Warehouse>>("warehouse/all");
        }

        public Task<Result> CreateWarehouse(Warehouse warehouse)
        {
            return PostRequestAsync<Result, Warehouse>("warehouse", warehouse);
        }

        public Task<Result> UpdateWarehouse(Warehouse warehouse)
        {
            // The warehouse id is placed in the route as well as the body.
            return PutRequestAsync<Result, Warehouse>($"warehouse/{warehouse.Id}", warehouse);
        }

        public Task<Result> DeleteWarehouse(int id)
        {
            return base.DeleteRequestAsync<Result>($"warehouse/{id}");
        }

        public Task<SemiProductContainerDto> GetSemiProductCreation(int id)
        {
            return GetRequestAsync<SemiProductContainerDto>($"SemiProductCreation/{id}");
        }

        public Task<SemiProductCreationContainerDetailDto> GetSemiProductCreationDetail(int id)
        {
            return GetRequestAsync<SemiProductCreationContainerDetailDto>($"SemiProductCreation/{id}/detail");
        }

        public Task<PaginationObject<InventoryWriteoffDisplayDto>> GetInventories(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // The .Date calls and the date-only format both keep the time of day out of the query.
            return GetRequestAsync<PaginationObject<InventoryWriteoffDisplayDto>>($"Inventory/?from={from.Date:yyyy'/'MM'/'dd}&to={to.Date:yyyy'/'MM'/'dd}&currentPage={currentPage}&pageSize={pageSize}");
        }

        public Task<InventoryWriteoffDto> GetInventory(int id)
        {
            return GetRequestAsync<InventoryWriteoffDto>($"Inventory/{id}");
        }

        public Task<IEnumerable<InventoryWriteoffDetailDto>> GetInventoryDetail(int id)
        {
            return GetRequestAsync<IEnumerable<InventoryWriteoffDetailDto>>($"Inventory/{id}/detail");
        }

        public Task<Result> ManageInventory(InventoryWriteoffDto inventoryWriteoffDto)
        {
            // The route takes the DTO's Id, so the object must carry it; Id 3 gives
            // Inventory/3/manage.
            return PostRequestAsync<Result, InventoryWriteoffDto>($"Inventory/{inventoryWriteoffDto.Id}/manage", inventoryWriteoffDto);
        }

        public Task<Result> CreateInventory(CreateInventoryRequest inventory)
        {
            return PostRequestAsync<Result, CreateInventoryRequest>($"Inventory/", inventory);
        }

        public Task<Result> CancelInventory(int id)
        {
            // Cancelling is a PUT with a null body; the id in the route is all the server gets.
            return PutRequestAsync<Result, object>($"Inventory/{id}/Cancel",null);
        }

        public Task<Result> Create(InventoryWriteoffDto inventoryWriteoffDto)
        {
            // Write-off create and update share the route with its trailing slash and differ only
            // in verb. Both use the wrappers and so raise OnErrorResponse on failure.
            return MakePostRequestAsync<Result, InventoryWriteoffDto>("InventoryWriteoff/", inventoryWriteoffDto);
        }

        public Task<Result> Update(InventoryWriteoffDto inventoryWriteoffDto)
        {
            return MakePutRequestAsync<Result, InventoryWriteoffDto>("InventoryWriteoff/", inventoryWriteoffDto);
        }

        public Task<Customer> GetCustomerFullInfo(string phoneNumber)
        {
            return GetRequestAsync<Customer>("customer/customer-full-info/" + phoneNumber);
        }

        public Task<CustomerDebtInfo> GetCustomerDebtInfo(string phoneNumber)
        {
            // Escaped, so a '+' in the phone number is not decoded as a space.
            return GetRequestAsync<CustomerDebtInfo>("customer/debt?phoneNumber=" + Uri.EscapeDataString(phoneNumber ?? string.Empty));
        }

        public Task<List<Customer>> SearchCustomers(string query, int limit = 7)
        {
            // The limit defaults to 7, so a plain call sends limit=7; the query "a b" goes out as
            // query=a%20b. A null query makes EscapeDataString throw ArgumentNullException at the
            // call, because this method is not async.
            return GetRequestAsync<List<Customer>>($"customer/search?query={Uri.EscapeDataString(query)}&limit={limit}");
        }

        public Task<bool> CheckPhoneExists(string phoneNumber)
        {
            // The phone number is escaped into a path segment, so '+' becomes %2B. A null value
            // throws synchronously, as in SearchCustomers.
            return GetRequestAsync<bool>("customer/check-phone/" + Uri.EscapeDataString(phoneNumber));
        }

        public Task<Customer> CreateCustomer(Customer customer)
        {
            // The created customer comes back as a Customer object rather than a Result.
            return PostRequestAsync<Customer, Customer>("customer", customer);
        }

        public Task<Result<CustomerDebtInfo>> GetDebtByCustomerPhone(string phone)
        {
            return GetRequestAsync<Result<CustomerDebtInfo>>("debt/by-customer-phone/" + phone);
        }

        public Task<Result> MakeDebtPayment(DebtPaymentDto debtPayment)
        {
            // Debt payment is a base POST, so any failure reaches the caller without the event.
            return PostRequestAsync<Result, DebtPaymentDto>("debt/pay", debtPayment);
        }

        public Task<List<FavouireProductDto>> GetAllFavouirteProducts()
        {
            return GetRequestAsync<List<FavouireProductDto>>("favouriteProduct/all");
        }

        public Task<Result> CreateFavouirteProduct(FavouireProductDto favouireProductDto)
        {
            return PostRequestAsync<Result, FavouireProductDto>("favouriteProduct", favouireProductDto);
        }

        public Task<Result> UpdateFavouirteProduct(FavouireProductDto favouireProductDto)
        {
            return PutRequestAsync<Result, FavouireProductDto>("favouriteProduct", favouireProductDto);
        }

        public Task<Result> DeleteFavouirteProduct(int id)
        {
            return DeleteRequestAsync<Result>($"favouriteProduct/{id}");
        }

        public Task<PaginationObject<StopListDocumentDto>> GetStopListDocuments(DateTime fromDate, DateTime toDate, int currentPage, int pageSize)
        {
            // Parameters are passed as a dictionary for the base class to build the query; dates
            // use the same culture-independent "yyyy/MM/dd HH:mm:ss" format as the other transaction
            // queries.
            return GetRequestAsync<PaginationObject<StopListDocumentDto>>("stopList/documents", new Dictionary<string, string>
            {
                ["fromDate"] = fromDate.ToString($"yyyy'/'MM'/'dd HH':'mm':'ss"),
                ["toDate"] = toDate.ToString($"yyyy'/'MM'/'dd HH':'mm':'ss"),
                ["currentPage"] = currentPage.ToString(),
                ["pageSize"] = pageSize.ToString()
            });
        }

        public Task<Result> CreateAndAcceptStopListDocument(CreateStopListDocumentDto documentDto)
        {
            return PostRequestAsync<Result, CreateStopListDocumentDto>("stopList/document", documentDto);
        }

        public Task<Result> CancelStopListDocument(int documentId)
        {
            // The same document route serves two verbs: DELETE here cancels the document, and GET
            // in GetStopListDocumentDetail reads it.
            return DeleteRequestAsync<Result>($"stopList/document/{documentId}");
        }

        public Task<Result<StopListDocumentDetailDto>> GetStopListDocumentDetail(int documentId)
        {
            return GetRequestAsync<Result<StopListDocumentDetailDto>>($"stopList/document/{documentId}");
        }

        public Task<IEnumerable<StopListProductDto>> GetAllStopListList(string product, int categoryId)
        {
            // product is escaped, so text with '&' or '#' stays part of the value.
            return GetRequestAsync<IEnumerable<StopListProductDto>>($"stopList/all?categoryId={categoryId}&product={Uri.EscapeDataString(product ?? string.Empty)}");
        }

        public Task<Result> CreateOrUpdateStopList(int productId, UpdateStopListStatus updateStopListStatus)
        {
            // The product id travels in the route, while the new status is the body.
            return PutRequestAsync<Result, UpdateStopListStatus>($"stopList/product/{productId}", updateStopListStatus);
        }

        public Task<IEnumerable<AvailableStopListProductDto>> GetAvailableStopList()
        {
            return GetRequestAsync<IEnumerable<AvailableStopListProductDto>>("stopList/available");
        }

        public Task<WebEvnovikConnectionDto> GetWebEvnovikConnection()
        {
            return GetRequestAsync<WebEvnovikConnectionDto>("applicationsetting/webalipos/connection");
        }

        public Task<Result> UpdateWorkerShiftTerminal(int workerShiftId, UpdateWorkerShiftTerminalDto updateWorkerShiftTerminalDto)
        {
            // The worker shift id is in the route, and only the terminal details are in the body.
            return PutRequestAsync<Result, UpdateWorkerShiftTerminalDto>($"shift/worker/{workerShiftId}/terminal", updateWorkerShiftTerminalDto);
        }

        public async Task<PaginationObjectAndTotal<GetReturnOrderDto>> GetReturnOrders(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // The seconds of to are always the literal 59. For example, a to time of 18:45:03 is
            // sent as 18:45:59, so the whole final minute falls inside the range, while from keeps
            // its real seconds.
            return await GetRequestAsync<PaginationObjectAndTotal<GetReturnOrderDto>>($"returnOrder?from={from:yyyy'/'MM'/'dd HH':'mm':'ss}&to={to:yyyy'/'MM'/'dd HH':'mm':'59}&currentPage={currentPage}&pageSize={pageSize}");
        }

        public async Task<Result> CancelReturnOrder(int returnOrderId)
        {
            // The same returnOrder/{id} route serves as cancel with DELETE and as detail with GET
            // in GetReturnOrderDetailed.
            return await DeleteRequestAsync<Result>($"returnOrder/{returnOrderId}");
        }

        public async Task<GetReturnOrderDetailedDto> GetReturnOrderDetailed(int returnOrderId)
        {
            return await GetRequestAsync<GetReturnOrderDetailedDto>($"returnOrder/{returnOrderId}");
        }

        public async Task<Result<DeliveryEvaluationResponse>> EvaluateYumioOrder(YumioEvaluateRequestDto request)
        {
            return await PostRequestAsync<Result<DeliveryEvaluationResponse>, YumioEvaluateRequestDto>("yumio/evaluate", request);
        }

        public async Task<Result<NoorEvaluationResponse>> EvaluateNoorOrder(NoorEvaluateRequestDto request)
        {
            return await PostRequestAsync<Result<NoorEvaluationResponse>, NoorEvaluateRequestDto>("noor/evaluate", request);
        }

        public async Task<Result<ReOrderNoorResponse>> NoorReorder(int orderId)
        {
            // The order id goes in the query string, and an empty string is posted as the body.
            // CancelNoor and CancelYumio follow the same shape.
            return await PostRequestAsync<Result<ReOrderNoorResponse>, string>($"noor/reorder?orderId={orderId}", "");
        }

        public async Task<Result<NoorOrderDto>> GetNoorOrderDetail(int orderId)
        {
            return await GetRequestAsync<Result<NoorOrderDto>>($"noor/detail?orderId={orderId}");
        }

        public async Task<Result> CancelNoor(int orderId)
        {
            return await PostRequestAsync<Result, string>($"noor/cancel?orderId={orderId}", "");
        }

        public async Task<Result> CancelYumio(int orderId)
        {   
            return await PostRequestAsync<Result, string>($"yumio/cancel?orderId={orderId}", "");
        }

        public async Task<Result<MapSuggestDto>> GetMapSuggests(string q)
        {
            // q is escaped, as in GetMapGeoCode, so spaces and '&' in an address stay part of it.
            return await GetRequestAsync<Result<MapSuggestDto>>("map/suggest?q=" + Uri.EscapeDataString(q ?? string.Empty));
        }

        public async Task<Result<GeoResult>> GetMapGeoCode(string q,string uri)
        {
            // Both values are escaped. A null q or uri throws inside this async method, so the
            // error shows up as a faulted task rather than at the call.
            return await GetRequestAsync<Result<GeoResult>>("map/geocode?q=" + Uri.EscapeDataString(q) + "&uri=" + Uri.EscapeDataString(uri));
        }

        public async Task<IEnumerable<GetHallLayoutDto>> GetAllHallLayouts()
        {
            return await GetRequestAsync<IEnumerable<GetHallLayoutDto>>("hallLayout/all");
        }

        public async Task<Result> CreateHallLayout(CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto)
        {
            return await PostRequestAsync<Result, CreateOrUpdateHallLayoutDto>("hallLayout", createOrUpdateHallLayoutDto);
        }

        public async Task<Result> UpdateHallLayout(int id, CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto)
        {
            // The id is passed separately because the same DTO type serves creation, where no id
            // exists yet.
            return await PutRequestAsync<Result, CreateOrUpdateHallLayoutDto>($"hallLayout/{id}", createOrUpdateHallLayoutDto);
        }

        public async Task<Result> UpdateHallLayoutDetail(int id, UpdateHallLayoutDetailDto updateHallLayoutDetailDto)
        {
            return await PutRequestAsync<Result, UpdateHallLayoutDetailDto>($"hallLayout/{id}/detail", updateHallLayoutDetailDto);
        }

        public async Task<GetHallLayoutDetailDto> GetHallLayoutDetail(int id)
        {
            return await GetRequestAsync<GetHallLayoutDetailDto>($"hallLayout/{id}/detail");
        }

        public async Task<Result> UpdateHallLayoutAciveStatus(int id, UpdateLayoutStatusDto dto)
        {
            // The layout id is in the route, and the active flag travels in the DTO.
            return await PutRequestAsync<Result, UpdateLayoutStatusDto>($"hallLayout/{id}/active", dto);
        }

        public async Task<Result> UpdateHallLayoutGlobalSetting(UpdateLayoutGlobalSettingDto dto)
        {
            return await PutRequestAsync<Result, UpdateLayoutGlobalSettingDto>($"hallLayout/setting", dto);
        }

        public async Task<GetHallLayoutGlobalSettingDto> GetHallLayoutGlobalSetting()
        {
            return await GetRequestAsync<GetHallLayoutGlobalSettingDto>("hallLayout/setting");
        }

        public async Task<Result> DeleteHallLayout(int id)
        {
            return await DeleteRequestAsync<Result>($"hallLayout/{id}");
        }

        public async Task<Result> CreateHallLayoutDuplicate(CreateHallLayoutDuplicateDto createHallLayoutDuplicateDto)
        {
            // Duplication is a POST with its own DTO; the source layout is identified inside that
            // body, not in the route.
            return await PostRequestAsync<Result, CreateHallLayoutDuplicateDto>("hallLayout/duplicate", createHallLayoutDuplicateDto);
        }

        public async Task<IEnumerable<GetTableDto>> GetTallTables()
        {
            return await GetRequestAsync<IEnumerable<GetTableDto>>("table/all");
        }

        public async Task<Result> SyncFromWebEvnovikHallData()
        {
            // The hall sync is a POST with no body to a call-center route.
            return await PostRequestAsync<Result, object>("CallCenterItem/synchronize-hall", null);
        }

        public async Task<Result> UpdateProductsRange(UpdateRangeProductDto updateRangeProductDto)
        {
            return await PutRequestAsync<Result, UpdateRangeProductDto>("product/range", updateRangeProductDto);
        }

        public async Task<Result> ValidateMarkedProductBeforeSale(ProductValidationOnkm productValidationOnkm)
        {
            return await PostRequestAsync<Result, ProductValidationOnkm>("product/validate-onkm", productValidationOnkm);
        }

        public async Task<Result> CancelCallCenterOrder(int orderId)
        {
            // Cancelling a call-center order is a PUT with a null body, while CloseCallCenterOrder
            // below uses POST; each verb matches its own route.
            return await PutRequestAsync<Result, object>($"callcenterorder/{orderId}/cancel", null);
        }

        public Task<PaginationObject<CallCenterFilteredOrderDto>> FilterCallCenterOrders(string orderNumber, string customerPhoneNumber, int currentPage, int pageSize)
        {
            // The phone number is escaped, so a leading '+' reaches the server as a '+'.
            return GetRequestAsync<PaginationObject<CallCenterFilteredOrderDto>>($"callcenterorder/filter?orderNumber={orderNumber}&customerPhoneNumber={Uri.EscapeDataString(customerPhoneNumber ?? string.Empty)}&currentPage={currentPage}&pageSize={pageSize}");
        }

        public async Task<CreatedOrUpdatedOrderResult> CreateCallCenterOrder(ICompleteOrderDto order)
        {
            // Create and update share the callcenterorder route and both return
            // CreatedOrUpdatedOrderResult; POST or PUT selects the action.
            return await PostRequestAsync<CreatedOrUpdatedOrderResult, ICompleteOrderDto>($"callcenterorder", order);
        }

        public async Task<CreatedOrUpdatedOrderResult> UpdateCallCenterOrder(ICompleteOrderDto order)
        {
            return await PutRequestAsync<CreatedOrUpdatedOrderResult, ICompleteOrderDto>($"callcenterorder", order);
        }

        public async Task<Result> CloseCallCenterOrder(int orderId)
        {
            return await PostRequestAsync<Result, object> ($"callcenterorder/{orderId}/close", null);
        }

        public async Task<IEnumerable<GetActiveCallCenterOrderDto>> GetCallCenterOrders()
        {
            return await GetRequestAsync<IEnumerable<GetActiveCallCenterOrderDto>>("callcenterorder/active");
        }

        public async Task<RelayConrollerStatusDto> GetRelayConrollerStatus()
        {
            return await GetRequestAsync<RelayConrollerStatusDto>("relay/status");
        }

        public async Task<IEnumerable<SmsTemplateDto>> GetSmsTemplates()
        {
            return await GetRequestAsync<IEnumerable<SmsTemplateDto>>("SmsConfig/template/all");
        }

        public async Task<SmsConfigDto> GetSmsConfig()
        {
            return await GetRequestAsync<SmsConfigDto>("SmsConfig");
        }

        public async Task<Result> UpdateSmsConfig(SmsConfigDto config)
        {
            return await PutRequestAsync<Result, SmsConfigDto>("SmsConfig", config);
        }

        public async Task<Result> UpdateSmsTemplate(int id, UpdateTemplateDto dto)
        {
            // The template id goes in the route, and the changes go in UpdateTemplateDto.
            return await PutRequestAsync<Result, UpdateTemplateDto>($"SmsConfig/template/{id}", dto);
        }

        public async Task<IEnumerable<SmsOrderLogDto>> GetSmsLogsByOrderId(int orderId)
        {
            return await GetRequestAsync<IEnumerable<SmsOrderLogDto>>($"smslog/order/{orderId}");
        }

        public async Task<PaginationObjectSmsLog<SendedSmsLogDto>> GetSmsLog(Dictionary<string, string> queries)
        {
            // The caller builds the query dictionary, so the keys and their formatting are
            // entirely up to it; this method only forwards them.
            return await GetRequestAsync<PaginationObjectSmsLog<SendedSmsLogDto>>("smslog", queries);
        }

        public async Task<Result> UpdateKDSItemState(UpdateOrderItemStateDto updateOrderItemStateDto)
        {
            return await PostRequestAsync<Result, UpdateOrderItemStateDto>("kds/state", updateOrderItemStateDto);
        }

        public async Task<Result> ConfirmReadingRemovedOrderItemKDS(RemovedItemConfirmDto removedItemConfirmDto)
        {
            return await PutRequestAsync<Result, RemovedItemConfirmDto>("kds/removed-items/confirm", removedItemConfirmDto);
        }

        public async Task<KDSItemsResponse> GetKDSItems(bool readyState, int lastNMinutes)
        {
            // Both values are always sent. For example, true and 30 give
            // kds?readyState=True&lastNMinutes=30.
            return await GetRequestAsync<KDSItemsResponse>($"kds?readyState={readyState}&lastNMinutes={lastNMinutes}");
        }

        public async Task<Result> UpdateKDSSettings(UpdateKDSSettingsDto dto)
        {
            return await PutRequestAsync<Result, UpdateKDSSettingsDto>("kds/terminal/settings", dto);
        }

        public async Task<KDSSettingsDto> GetKDSSettings()
        {
            return await GetRequestAsync<KDSSettingsDto>("kds/terminal/settings");
        }

        public async Task<IEnumerable<KDSOutboxMessageDto>> GetKDSOutboxMessages(long? afterSequence)
        {
            // A null afterSequence leaves the query off entirely: 42 gives
            // kds/outbox?afterSequence=42, and null gives kds/outbox.
            var url = afterSequence.HasValue
                ? $"kds/outbox?afterSequence={afterSequence}"
                : "kds/outbox";
            return await GetRequestAsync<IEnumerable<KDSOutboxMessageDto>>(url);
        }

        public async Task<Result> AcknowledgeKDSMessages(IEnumerable<long> messageIds)
        {
            // The ids are wrapped in an AckKDSMessagesDto because the route expects an object
            // body, not a bare list.
            var dto = new AckKDSMessagesDto { MessageIds = messageIds };
            return await PostRequestAsync<Result, AckKDSMessagesDto>("kds/outbox/ack", dto);
        }

        public async Task<Result> ReleaseKDSSlot()
        {
            // Unlike the other bodiless calls, this one posts an empty object instead of null.
            return await PostRequestAsync<Result, object>("kds/release", new object());
        }

        public async Task<ServerTimeDto> GetServerTime()
        {
            return await GetRequestAsync<ServerTimeDto>("kds/time");
        }

        public async Task<IEnumerable<KDSProductListItemDto>> GetKDSProductList()
        {
            return await GetRequestAsync<IEnumerable<KDSProductListItemDto>>("kds/products");
        }

        public async Task<Result> UploadMxiks()
        {
            // The POST carries no body; the prefixes are read back later with GetMxikPrefix.
            return await PostRequestAsync<Result, object>("MxikPrefix", null);
        }

        public async Task<IEnumerable<MxikPrefix>> GetMxikPrefix()
        {
            return await GetRequestAsync<IEnumerable<MxikPrefix>>("MxikPrefix/all");
        }

        public async Task<ShiftMigrationDto> GetWorkerShiftLeftToMigrateCount()
        {
            return await GetRequestAsync<ShiftMigrationDto>("shift/migration-count");
        }

        public async Task<IEnumerable<GetCancelReasonDisplayDto>> GetAllCancelReasons()
        {
            return await GetRequestAsync<IEnumerable<GetCancelReasonDisplayDto>>("cancelReason/all");
        }
        public async Task<Result> CreateReason(CreateOrUpdateDeleteReasonDto dto)
        {
            return await PostRequestAsync<Result, CreateOrUpdateDeleteReasonDto>("cancelReason", dto);
        }
        public async Task<Result> DeleteReason(int id)
        {
            return await DeleteRequestAsync<Result>($"cancelReason/{id}");
        }
        public async Task<Result> UpdateReason(int id, CreateOrUpdateDeleteReasonDto dto)
        {
            return await PutRequestAsync<Result, CreateOrUpdateDeleteReasonDto>($"cancelReason/{id}", dto);
        }

        public async Task<Result> SynchronizeReasons()
        {
            return await PostRequestAsync<Result, object>("cancelReason/synchronize", null);
        }

        public async Task<Result> MigrateWorkerShift()
        {
            return await PostRequestAsync<Result, object>("shift/migrate", null);
        }

        public async Task<Result> UpdateDeliveryAggregatorSetting(DeliveryAggregatorSetting deliveryAggregator)
        {
            // The update sends one setting to the same route from which
            // GetDeliveryAggregatorsSetting reads the whole collection.
            return await PutRequestAsync<Result, DeliveryAggregatorSetting>("DeliveryAggregator/setting", deliveryAggregator);
        }

        public async Task<IEnumerable<DeliveryAggregatorSetting>> GetDeliveryAggregatorsSetting()
        {
            return await GetRequestAsync<IEnumerable<DeliveryAggregatorSetting>>("DeliveryAggregator/setting");
        }

        public Task<List<YandexMapToken>> GetAllYandexTokens()
        {
            return GetRequestAsync<List<YandexMapToken>>("yandexmaptoken");
        }

        public Task<YandexMapToken> ResetCounter(int id)
        {
            // Resetting the counter and toggling the disabled flag are bodiless PUTs that return
            // the updated token, not a Result.
            return PutRequestAsync<YandexMapToken, object>($"yandexmaptoken/{id}/reset-counter", null);
        }

        public Task<YandexMapToken> ToggleDisabled(int id)
        {
            return PutRequestAsync<YandexMapToken, object>($"yandexmaptoken/{id}/toggle-disabled", null);
        }

        public Task<Result> CreateYandexToken(YandexMapToken yandexMapToken)
        {
            // Token create and update go through the wrappers, so their failures raise
            // OnErrorResponse; the deletion below does not.
            return MakePostRequestAsync<Result, YandexMapToken>("yandexmaptoken", yandexMapToken);
        }

        public Task<Result> UpdateYandexToken(YandexMapToken yandexMapToken)
        {
            return MakePutRequestAsync<Result, YandexMapToken>("yandexmaptoken", yandexMapToken);
        }

        public Task<Result> DeleteYandexToken(int id)
        {
            return DeleteRequestAsync<Result>($"yandexmaptoken/{id}");
        }

        public Task<Result<TillaLookupResponseDto>> TillaLookup(TillaLookupRequestDto request)
        {
            // The lookup is a POST, so the request details travel in the body rather than in the
            // query.
            return PostRequestAsync<Result<TillaLookupResponseDto>, TillaLookupRequestDto>("tilla/lookup", request);
        }

        public Task<TillaSettingsResponseDto> GetTillaSettings()
        {
            return GetRequestAsync<TillaSettingsResponseDto>("tilla/settings");
        }

        public Task<Result> UpdateTillaSettings(TillaSettingsSaveDto request)
        {
            // The Tilla settings are written with POST to the same route from which
            // GetTillaSettings reads.
            return PostRequestAsync<Result, TillaSettingsSaveDto>("tilla/settings", request);
        }

        public async Task<LoyaltySettingsDto> GetLoyaltySettings()
        {
            return await GetRequestAsync<LoyaltySettingsDto>("loyalty/settings");
        }

        public async Task<LoyaltySettingsDto> SyncLoyaltySettings()
        {
            // Syncing is a bodiless POST that returns the resulting settings, so the caller gets
            // the fresh values without a separate GetLoyaltySettings call.
            return await PostRequestAsync<LoyaltySettingsDto, object>("loyalty/sync", null);
        }

        public async Task<Result<CalculateRedeemResultDto>> CalculateRedeemAsync(CalculateRedeemRequestDto request, System.Threading.CancellationToken ct = default)
        {
            // The request is posted as it is, and the result arrives wrapped in
            // Result<CalculateRedeemResultDto>.
            return await PostRequestAsync<Result<CalculateRedeemResultDto>, CalculateRedeemRequestDto>("loyalty/calculate-redeem", request);
        }

        public async Task<Result<GetLoyaltyCustomerDto>> GetLoyaltyCustomer(string phone)
        {
            // The phone number is escaped, so '+' reaches the server intact. A null phone throws
            // inside this async method and shows up as a faulted task.
            return await GetRequestAsync<Result<GetLoyaltyCustomerDto>>($"loyalty/customer?phone={Uri.EscapeDataString(phone)}");
        }

        public async Task<Result<GetLoyaltyCustomerDto>> LookupCustomer(LookupCustomerRequestDto lookupCustomerRequestDto)
        {
            // The lookup is a POST, in contrast to GetLoyaltyCustomer, which sends the phone as a
            // query value.
            return await PostRequestAsync<Result<GetLoyaltyCustomerDto>, LookupCustomerRequestDto>("loyalty/lookup", lookupCustomerRequestDto);
        }

        public async Task<Result<BindCardResultDto>> BindCardAsync(BindCardRequestDto request)
        {
            return await PostRequestAsync<Result<BindCardResultDto>, BindCardRequestDto>("loyalty/bind-card", request);
        }
    }
}
