/*
 * Maps calls for menus, workers, payment methods, printers, stop lists, external order status,
 * Noor orders, call-center orders and reference lists onto fixed routes of the synchronization
 * server. Each method picks a verb and a path, then hands the body and any cancellation token to
 * the GET, POST and PUT helpers inherited from GenericApiClient, which do the sending and
 * deserializing. The class holds no state of its own. Every path carries its own "api/v1/" or
 * "api/v2/" prefix and resolves against the host root of the "WebEvnovik" client.
 */
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.Noor;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Websocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api
{
    /// <summary>
    /// Registrar binds this class only to ISynchronizationApiClient. Asking DI for any other
    /// interface listed here does not yield this class through that registration.
    /// </summary>
    class SynchronizationApiClient : GenericApiClient, ISynchronizationApiClient, Contracts.ISynchronizationCategoryApiService,
        ISynchronizationPaymentMethodApiService, ISynchronizationWorkerApiService, ISynchronizationTransactionApiService,
        ISynchronizationPrinterApiService, ISynchronizationOrderApiServiceEx, INoorApiService, ICallCenterOrderService
    {
        /// <summary>
        /// Every call goes through the named HttpClient "WebEvnovik", the same name
        /// SynchronizationBaseApiService uses. The relative paths below resolve against that
        /// client's BaseAddress.
        /// </summary>
        public SynchronizationApiClient(IHttpClientFactory clientFactory) : base(clientFactory, "WebEvnovik")
        {

        }

        public Task<List<WebsocketPaymentMethod>> GetPaymentMethods()
        {
            return GetRequestAsync<List<WebsocketPaymentMethod>>("api/v1/paymentMethod/list", null);
        }

        public Task<WebEvnovikMenu> LoadWebEvnovikMenu()
        {
            return GetRequestAsync<WebEvnovikMenu>("api/v1/category/v2", null);
        }

        public Task<List<WebsocketWorker>> LoadSynchronizationWorkers()
        {
            return GetRequestAsync<List<WebsocketWorker>>("api/v1/worker/", null);
        }

        public Task<IEnumerable<WebsocketTransactionCategory>> LoadTransactionCategories()
        {
            return base.GetRequestAsync<IEnumerable<WebsocketTransactionCategory>>("api/v1/paymentTransactionCategory/list", null);
        }

        public Task UpdateTelegramSetting(TelegramSettingSync telegramSettingSync)
        {
            // Returns a plain Task, so any response content is not surfaced to the caller.
            return this.PutRequestAsync("api/v1/company/setting/telegram", telegramSettingSync);
        }

        public async Task<ResponseResult> UploadCurrentPrinters(SynchronizationPrinterRequest synchronizationPrinterRequest)
        {
            // The cancellation token is passed explicitly as default, so the caller cannot cancel
            // this upload.
            return await this.PostRequestAsync<ResponseResult, SynchronizationPrinterRequest>("api/v1/printerPlace/upload", synchronizationPrinterRequest, default(CancellationToken));
        }

        public Task<WebEvnovikMenu> GetMenuByProductsId(IEnumerable<int> productsIdList)
        {
           // Each id becomes its own "p" pair. For example, [3, 7] yields "p=3&p=7" and the path
           // "api/v1/SynchronizationMenu/by-product?p=3&p=7". An empty list leaves nothing after
           // the question mark.
           var ids = string.Join("&", productsIdList.Select(id => $"p={id}"));
            return GetRequestAsync<WebEvnovikMenu>($"api/v1/SynchronizationMenu/by-product?{ids}", null);
        }

        public async Task<ResponseResult> UpdateStopList(IEnumerable<StopListChangedDto> list)
        {
            // The whole list goes in one POST body.
            return await PostRequestAsync<ResponseResult, IEnumerable<StopListChangedDto>>("api/v1/desktop/stopList",
                list);
        }

        public async Task<ResponseResult> StatupUpdated(int onlineOrderId, OrderStatusTransitionDto orderStatusTransitionDto)
        {
            return await PutRequestAsync<ResponseResult, OrderStatusTransitionDto>($"api/v1/order/external/{onlineOrderId}/status-transitions", orderStatusTransitionDto);
        }
        public async Task<ResponseResult> DeliveryAggregatorStatupUpdated(int onlineOrderId, OrderStatusTransitionDto orderStatusTransitionDto)
        {
            // Same verb and body as StatupUpdated; only the extra "delivery" path segment differs.
            return await PutRequestAsync<ResponseResult, OrderStatusTransitionDto>($"api/v1/order/external/{onlineOrderId}/delivery/status-transitions", orderStatusTransitionDto);
        }

        public async Task<ResponseResult<NoorEvalResponse>> EvaluateNoorOrder(NoorEvalRequest noorEvalRequest)
        {
            // No cancellation token is passed here, unlike the create, reorder, update and cancel
            // calls below.
            return await PostRequestAsync<ResponseResult<NoorEvalResponse>, NoorEvalRequest>("api/v1/desktop/noor/evaluate",
                noorEvalRequest);
        }

        public async Task<ResponseResult<NoorOrderCreatedResponse>> CreateNoorOrder(NoorEvalRequest noorEvalRequest, CancellationToken cancellationToken)
        {
            return await PostRequestAsync<ResponseResult<NoorOrderCreatedResponse>, NoorEvalRequest>(
                "api/v1/desktop/noor/create", noorEvalRequest, cancellationToken);
        }

        public async Task<ResponseResult<NoorOrderCreatedResponse>> NoorReOrder(int onlineOrderId, CancellationToken cancellationToken)
        {
            // The order id travels in the query string and null is passed as the body. The string
            // type argument only fills the helper's second generic parameter.
            return await PostRequestAsync<ResponseResult<NoorOrderCreatedResponse>, string>(
                $"api/v1/desktop/noor/reorder?onlineOrderId={onlineOrderId}", null, cancellationToken
            );
        }

        public async Task<ResponseResult<NoorOrderUpdatedResponse>> UpdateNoorOrder(int onlineOrderId, NoorEvalRequest noorEvalRequest, CancellationToken cancellationToken)
        {
            // The update is sent as POST, not PUT, with the order id in the query string.
            return await PostRequestAsync<ResponseResult<NoorOrderUpdatedResponse>, NoorEvalRequest>($"api/v1/desktop/noor/update?onlineOrderId={onlineOrderId}",
                noorEvalRequest, cancellationToken);
        }

        public async Task<ResponseResult<NoorDetailDto>> GetNoorDetail(int onlineOrderId, CancellationToken cancellationToken)
        {
            return await GetRequestAsync<ResponseResult<NoorDetailDto>>($"api/v1/desktop/noor/detail?onlineOrderId={onlineOrderId}",
                null);
        }

        public async Task<ResponseResult> CancelNoor(int onlineOrderId, CancellationToken cancellationToken)
        {
            // The body is null; the query-string id alone identifies the order to cancel.
            return await PostRequestAsync<ResponseResult, object>($"api/v1/desktop/noor/cancel?onlineOrderId={onlineOrderId}",
                null, cancellationToken);
        }

        public async Task<WebEvnovikHallDataDto> GetHallData()
        {
            return await GetRequestAsync<WebEvnovikHallDataDto>($"api/v1/desktop/hall/", null);
        }

        public Task<QrchikSettingSyncDto> GetQrchikSetting()
        {
            return GetRequestAsync<QrchikSettingSyncDto>("api/v1/QrchikSetting", null);
        }
        public Task<KioskSettingSyncDto> GetKioskSetting()
        {
            return GetRequestAsync<KioskSettingSyncDto>("api/v1/desktop/KioskSetting", null);
        }

        public Task<KioskMenuSyncDto> GetKioskMenu()
        {
            return GetRequestAsync<KioskMenuSyncDto>("api/v1/desktop/KioskSetting/menu", null);
        }

        public Task<ResponseResult<GetCallCenterOrderStatus>> GetCallCenterOrderStatus(int webEvnovikOrderId, int version)
        {
            // Call-center routes use the v2 prefix, and the version goes in the query. For
            // example, order 15 at version 2 becomes
            // "api/v2/call-center-order/15/status?version=2".
            return GetRequestAsync<ResponseResult<GetCallCenterOrderStatus>>($"api/v2/call-center-order/{webEvnovikOrderId}/status?version={version}", null);
        }

        public async Task<ResponseResult<CallCenterOrderResponse>> CreateOrder(FromCallCenterOrder fromCallCenterOrder)
        {
            return await PostRequestAsync<ResponseResult<CallCenterOrderResponse>, FromCallCenterOrder>("api/v2/call-center-order", fromCallCenterOrder);
        }

        public async Task<ResponseResult<CallCenterOrderResponse>> UpdateOrder(int onlineOrderId, FromCallCenterOrder fromCallCenterOrder)
        {
            // Updates PUT to the order's own path, while creation POSTs to the collection path.
            return await PutRequestAsync<ResponseResult<CallCenterOrderResponse>, FromCallCenterOrder>($"api/v2/call-center-order/{onlineOrderId}", fromCallCenterOrder);
        }

        public async Task<ResponseResult> CallCenterOrderAccepted(int onlineOrderId,
            CallCenterOrderAcceptedV2Dto orderAccepted)
        {
            return await PutRequestAsync<ResponseResult, CallCenterOrderAcceptedV2Dto>(
                $"api/v2/call-center-order/{onlineOrderId}/accept", orderAccepted);
        }
        public async Task<ResponseResult> CancelCallCenterOrder(int onlineOrderId,
            CancelCallCenterOrder order)
        {
            return await PutRequestAsync<ResponseResult, CancelCallCenterOrder>(
                $"api/v2/call-center-order/{onlineOrderId}/cancel", order);
        }

        public async Task<PagedResponseResult<CallCenterFilteredOrderDto>> FilterOrders(string orderNumber, string customerPhoneNumber, int currentPage, int pageSize)
        {
            // "%2B" is the percent-encoded '+', so "12345" is sent as "%2B12345" and the server
            // reads "+12345". A blank number becomes null.
            var phoneNumber = string.IsNullOrWhiteSpace(customerPhoneNumber) ? null : $"%2B{customerPhoneNumber}";
            var uri =
                $"api/v2/call-center-order/filter/?PageSize={pageSize}&page={currentPage}&OrderNumber={orderNumber}&CustomerPhoneNumber={phoneNumber}";
            return await GetRequestAsync<PagedResponseResult<CallCenterFilteredOrderDto>>(uri, null);
        }

        public async Task SipuniEventAck(Guid idempotencyId)
        {
            // The acknowledgement result is discarded; the method only waits for the request to
            // finish.
            await PutRequestAsync<ResponseResult, Object>($"api/v1/desktop/sipuni/{idempotencyId}/ack", null);
        }

        public async Task<MxikContainerDto> LoadMxikCodes()
        {
            return await GetRequestAsync<MxikContainerDto>("api/v1/desktop/MxikPrefix/all", null);
        }

        public async Task<IEnumerable<WsCancelReason>> GetAllCancelReasons()
        {
            return await GetRequestAsync<IEnumerable<WsCancelReason>>("api/v1/desktop/cancelReason/all", null);
        }
    }
}
