/*
 * Calls the service's order endpoints over HTTP and returns their JSON replies as typed objects or
 * status flags. Each method builds a relative path under "order/" and adds query values or a JSON
 * body where needed. It sends the request through the single TelviDorHttpClient stored at
 * construction, which is the only state the methods share. Reads use the client's typed GetAsync.
 * Writes build a UTF-8 JSON StringContent and use PutAsync, except one print call that uses
 * PostAsync. A write's outcome comes from the status code alone, from the status code mapped to
 * Result.Success or Result.Fail, or from the reply body parsed as Result or Result<T>, and no
 * method depends on another being called first.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Typed wrapper over the order endpoints of the web service; every call goes through the
    /// shared TelviDorHttpClient, so base address and headers come from that client.
    /// </summary>
    public class OrderApiService : IOrderApiService
    {
        private readonly TelviDorHttpClient _httpClient;

        public OrderApiService(TelviDorHttpClient httpClient)
        {
            // Stored as given with no null check, so a null client only shows up as a
            // NullReferenceException when the first request is made.
            _httpClient = httpClient;
        }

        /// <summary>
        /// Passes the client's deserialized list through unchanged; nothing is filtered, sorted or
        /// mapped on this side.
        /// </summary>
        public async Task<IEnumerable<TakeAwayOrderDTO>> GetTakeAwayOrders()
        {
            string uri = $"order/active-take-away-orders";
            var result = await _httpClient.GetAsync<IEnumerable<TakeAwayOrderDTO>>(uri);
            return result;
        }

        public async Task<IEnumerable<DeliverOrderDTO>> GetDeliverOrders()
        {
            string uri = $"order/active-deliver-orders";
            var result = await _httpClient.GetAsync<IEnumerable<DeliverOrderDTO>>(uri);
            return result;
        }

        /// <summary>
        /// Sends a PUT with an empty JSON body because the order id travels in the path, so orderId
        /// 42 gives "order/42/ready".
        /// </summary>
        public async Task<Result> MakeOrderReady(int orderId)
        {
            string uri = $"order/{orderId}/ready";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            // The status code is never checked, so an error reply whose body fits Result comes
            // back like a success one. A body that is not valid JSON makes JsonConvert throw, and
            // that exception reaches the caller.
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        /// <summary>
        /// Serializes the whole request object as the body and returns only whether the status code
        /// was 2xx; any reply body is left unread.
        /// </summary>
        public async Task<bool> SetOrdersListReadyStatus(ListOrderReadyStatusRequest request)
        {
            string uri = $"order/ready-status-list";
            var httpContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> SetTakeAwayOrderReadyStatus(OrderReadyStatusRequest request)
        {
            string uri = $"order/ready-status-take-away";
            var httpContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The ids go as a bare JSON array, so items 3 and 8 become [3,8]. The outcome is the
        /// status code mapped to Result.Success or Result.Fail, and no server message reaches the
        /// caller.
        /// </summary>
        public async Task<Result> MakeOrderItemsReadyStatus(IEnumerable<int> orderItemIds)
        {
            string uri = $"order/order-item-ready";
            var httpContent = new StringContent(JsonConvert.SerializeObject(orderItemIds), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            return response.IsSuccessStatusCode ? Result.Success : Result.Fail;
        }

        /// <summary>
        /// Takes no arguments, so the empty body exists only to give PutAsync content; success is
        /// the 2xx check.
        /// </summary>
        public async Task<bool> MakeAllOrdersReady()
        {
            string uri = $"order/ready-all";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The order type enters the path through its string form, so the endpoint receives
        /// whatever ToString gives for that value.
        /// </summary>
        public async Task<bool> ResetOrderNumber(OrderType orderType)
        {
            string uri = $"order/reset-order-number/{orderType}";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Puts every id into the query string as a repeated id parameter and also sends the same
        /// ids as a JSON array body.
        /// </summary>
        public async Task<Result> ReturnOrderItemsFromReadyStatus(IEnumerable<int> orderItemIds)
        {
            string uri = $"order/order-item-return?";
            foreach (var itemId in orderItemIds)
            {
                // For ids 5 and 7 the loop builds "order/order-item-return?id=5&id=7&", with one
                // "&" too many at the end.
                uri += $"id={itemId}&";
            }
            // True only when at least one id was added. With an empty list the path stays
            // "order/order-item-return?" and the body is "[]".
            if (uri.EndsWith("&"))
            {
                uri = uri.Substring(0, uri.Length - 1);
            }
            var httpContent = new StringContent(JsonConvert.SerializeObject(orderItemIds), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            // Parsed without a status check and without a try, so a non-JSON reply throws to the
            // caller.
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<IEnumerable<HallOrderDTO>> GetHallOrders()
        {
            string uri = $"order/active-hall-orders";
            var result = await _httpClient.GetAsync<IEnumerable<HallOrderDTO>>(uri);
            return result;
        }

        public async Task<IEnumerable<ExternalOrderDto>> GetDeliverOrdersWithoutCourierAndExternalTakeAway()
        {
            string uri = $"order/non-courier-external-takeaway";
            var result = await _httpClient.GetAsync<IEnumerable<ExternalOrderDto>>(uri);
            return result;
        }

        /// <summary>
        /// Both paging values are sent as given with no range check here, so page 2 of size 20
        /// builds "order/order-courier-list?currentPage=2&amp;pageSize=20".
        /// </summary>
        public async Task<PaginationObject<CallCenterOrderDTO>> GetOrdersCouriers(int currentPage, int pageSize)
        {
            string uri = $"order/order-courier-list?currentPage={currentPage}&pageSize={pageSize}";
            var result = await _httpClient.GetAsync<PaginationObject<CallCenterOrderDTO>>(uri);
            return result;
        }

        /// <summary>
        /// The reply body is ignored, and the outcome is only the 2xx check mapped to
        /// Result.Success or Result.Fail.
        /// </summary>
        public async Task<Result> AttachOrdersToCourier(AttachingOrderToCourierRequest request)
        {
            string uri = $"order/attach-courier";
            var httpContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var result = response.IsSuccessStatusCode ? Result.Success : Result.Fail;
            return result;
        }

        public async Task<Result> ResestDeliverStart(int orderId)
        {
            string uri = $"order/resest-deliver-start";
            // The whole body is the order id serialized as a bare JSON number such as 42, not an
            // object and not a path segment.
            var httpContent = new StringContent(JsonConvert.SerializeObject(orderId), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);

            Result result;
            // Wraps reading and parsing so that any failure there, such as a non-JSON error page,
            // becomes Result.Fail. An exception from PutAsync itself sits outside the try and
            // still reaches the caller.
            try
            {
                var responseContent = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<Result>(responseContent);
            }
            catch (System.Exception)
            {
                result = Result.Fail;
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as ResestDeliverStart: the completion request is the JSON body,
        /// and an unreadable or unparsable reply turns into Result.Fail.
        /// </summary>
        public async Task<Result> PayDeliverOrder(CompleteOrderRequest completeOrder)
        {
            string uri = $"order/pay-deliver-order";
            var httpContent = new StringContent(JsonConvert.SerializeObject(completeOrder), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);

            Result result;
            try
            {
                var responseContent = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<Result>(responseContent);
            }
            catch (System.Exception)
            {
                result = Result.Fail;
            }
            return result;
        }

        /// <summary>
        /// Same empty-body, id-in-path PUT as MakeOrderReady, and unlike ResestDeliverStart a parse
        /// failure is not caught.
        /// </summary>
        public async Task<Result> TakenByCustomer(int orderId)
        {
            string uri = $"order/{orderId}/taken-by-customer";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<PaginationObjectWithTotal<CallCenterOrderDTO>> GetUnPaymentCouriersOrders(int currentPage, int pageSize, int courierId = 0)
        {
            // courierId defaults to 0 and is always put in the query, so page 1 of size 10 sends
            // "...?currentPage=1&pageSize=10&courierId=0".
            string uri = $"order/unpayment-courier-order-list?currentPage={currentPage}&pageSize={pageSize}&courierId={courierId}";
            var result = await _httpClient.GetAsync<PaginationObjectWithTotal<CallCenterOrderDTO>>(uri);
            return result;
        }

        /// <summary>
        /// Not async: it hands the client's task straight back, so awaiting it is left to the
        /// caller.
        /// </summary>
        public Task<OrderWithRemovedOrderItemDto> GetOrderWithRemovedOrderItems(int id)
        {
            var url = $"order/with-removed-item/{id}";
            var result = _httpClient.GetAsync<OrderWithRemovedOrderItemDto>(url);
            return result;
        }

        /// <summary>
        /// The only order call sent as POST. Like the PUT calls it uses an empty body with the id
        /// in the path, and the reply is parsed as Result&lt;OrderPrintDto&gt; without a status
        /// check.
        /// </summary>
        public async Task<Result<OrderPrintDto>> PreChequeOrder(int id)
        {
            string uri = $"order/{id}/print";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result<OrderPrintDto>>(responseContent);
            return result;
        }

        /// <summary>
        /// Returns only whether the status code was 2xx; the reply body is not read.
        /// </summary>
        public async Task<bool> OrderPrinted(int orderId)
        {
            string uri = $"order/{orderId}/printed";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> ChangeCreatedAndClosedOrderWorkerId(OrderIdAndWorkerCreatedAndClosedId orderIdAndWorkerId)
        {
            string uri = $"order/change-order-workers";
            var httpContent = new StringContent(JsonConvert.SerializeObject(orderIdAndWorkerId), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);

            return response.IsSuccessStatusCode;
        }

        public Task<IEnumerable<OrderedProductDto>> GetTvItems(GetTvItemsRequest getNotReadyOrder)
        {
            // Each of the five request properties becomes its own query parameter in its string
            // form, unencoded. The path keeps a "/" before "?", giving
            // "order/tv/?GetTableOrder=...&LastNDays=...".
            string uri = $"order/tv/?GetTableOrder={getNotReadyOrder.GetTableOrder}&GetTakeAwayOrder={getNotReadyOrder.GetTakeAwayOrder}" +
                $"&GetDeliverOrder={getNotReadyOrder.GetDeliverOrder}&GetHallOrder={getNotReadyOrder.GetHallOrder}&LastNDays={getNotReadyOrder.LastNDays}";
            var result = _httpClient.GetAsync<IEnumerable<OrderedProductDto>>(uri);
            return result;
        }

        public Task<Result<int>> GetOpenedOrdersCount()
        {
            var result = _httpClient.GetAsync<Result<int>>($"order/opened-orders-count");
            return result;
        }

        public async Task<Result> TakenByCourier(int orderId)
        {
            string uri = $"order/{orderId}/taken-by-courier";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        /// <summary>
        /// The table id fills the path, and the reply is a list of TableModelDTO passed back as an
        /// unawaited task.
        /// </summary>
        public Task<IEnumerable<TableModelDTO>> GetTableChildOrders(int tableId)
        {
            var uri = $"order/table/{tableId}/child";
            return _httpClient.GetAsync<IEnumerable<TableModelDTO>>(uri);
        }

        public Task<Result<int>> GetTableActiveChildOrdersCount(int tableId)
        {
            var uri = $"order/table/{tableId}/active-child";
            return _httpClient.GetAsync<Result<int>>(uri);
        }

        public async Task<Result> UpdateTimeLimit(TimeLimitRequest timeLimitRequest)
        {
            // The request is serialized first, and its OrderId also fills the path, so the id
            // appears in both path and body; OrderId 12 goes to "order/12/service/time-limit".
            var timeLimitRequestStr = JsonConvert.SerializeObject(timeLimitRequest);
            string uri = $"order/{timeLimitRequest.OrderId}/service/time-limit";
            var httpContent = new StringContent(timeLimitRequestStr, Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<Result> StopService(int orderId)
        {
            string uri = $"order/{orderId}/service/stop";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        /// <summary>
        /// Same empty-body PUT as StopService, but the reply is read as
        /// Result&lt;StartServiceResponse&gt;.
        /// </summary>
        public async Task<Result<StartServiceResponse>> StartService(int orderId)
        {
            string uri = $"order/{orderId}/service/start";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result<StartServiceResponse>>(responseContent);
            return result;
        }

        public async Task<Result<IEnumerable<GetOrderServiceItemIntervalDto>>> AddServiceItemModification(AddModificationRequest addModificationRequest)
        {
            var addModificationRequestStr = JsonConvert.SerializeObject(addModificationRequest);
            // The request's OrderId picks the path, and the reply is parsed as a Result over a
            // list of GetOrderServiceItemIntervalDto.
            string uri = $"order/{addModificationRequest.OrderId}/service/modification/add";
            var httpContent = new StringContent(addModificationRequestStr, Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result<IEnumerable<GetOrderServiceItemIntervalDto>>>(responseContent);
            return result;
        }

        public async Task<Result<GetOrderServiceDto>> CreateAndStartService(StartServiceRequest startServiceRequest)
        {
            // Unlike StartService, this sends the full StartServiceRequest as the body, and the
            // last path segment is "add", not "start".
            string uri = $"order/{startServiceRequest.OrderId}/service/add";
            var httpContent = new StringContent(JsonConvert.SerializeObject(startServiceRequest), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result<GetOrderServiceDto>>(responseContent);
            return result;
        }

        public async Task<Result> CancelService(int orderId)
        {
            string uri = $"order/{orderId}/service/cancel";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<Result> RestoreService(int orderId)
        {
            string uri = $"order/{orderId}/service/restore";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<Result> ChangeWaiter(ChangeOrderWaiterDto changeOrderWaiterDto)
        {
            // The DTO's OrderId builds the path while the whole DTO, including that id, is the
            // body.
            string uri = $"order/{changeOrderWaiterDto.OrderId}/change-waiter";
            var httpContent = new StringContent(JsonConvert.SerializeObject(changeOrderWaiterDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public Task<IEnumerable<AwatingTableDto>> GetAwaitingTables()
        {
            var uri = $"order/table/awaiting";
            return _httpClient.GetAsync<IEnumerable<AwatingTableDto>>(uri);
        }

        public async Task<Result> PrintOrderFromAnotherTerminal(PrintFromAnotherTerminalDto printFromAnotherTerminalDto)
        {
            // As in ChangeWaiter, the path id comes from the DTO that is also sent as the body.
            string uri = $"order/{printFromAnotherTerminalDto.OrderId}/print-by-terminal";
            var httpContent = new StringContent(JsonConvert.SerializeObject(printFromAnotherTerminalDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public Task<Result<QuavonoDataDto>> GetQuavonoData(int orderId)
        {
            var result = _httpClient.GetAsync<Result<QuavonoDataDto>>($"order/{orderId}/quavono");
            return result;
        }

        public async Task<Result> ChangeOrderPayment(int orderId, ChangeOrderPaymentDto changeOrderPaymentDto)
        {
            // Here the order id is a separate argument, so the path and the DTO are filled
            // independently, and nothing on this side checks that they name the same order.
            string uri = $"order/{orderId}/change-payment";
            var httpContent = new StringContent(JsonConvert.SerializeObject(changeOrderPaymentDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public Task<GetOrderLabelDto> GetOrderLabels(int orderId)
        {
            var result = _httpClient.GetAsync<GetOrderLabelDto>($"order/{orderId}/labels");
            return result;
        }

        public async Task<IEnumerable<GetActiveOrderEx>> GetDeliveryAndTakeAwayOrders()
        {
            // Awaits and returns the list; the path "order/deliver-and-takeaway" does not follow
            // the "active-..." form of the other list calls.
            var result = await _httpClient.GetAsync<IEnumerable<GetActiveOrderEx>>("order/deliver-and-takeaway");
            return result;
        }
    }
}
