/*
 * Sends order operations to routes under "orderv3" through the shared TelviDorHttpClient. Each
 * method builds a route from order or table ids, taken either from arguments or from the request
 * object. It then sends the request as JSON, or an empty JSON body for action-only calls, and
 * deserializes the response text into a Result-style wrapper. PUT is used for changes to an
 * existing order or table, POST for create, complete, return and SMS, and DELETE for the
 * precheque. No method checks the HTTP status before reading the body.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class OrderApiV2Service : IOrderApiV2Service
    {
        private readonly TelviDorHttpClient _httpClient;

        public OrderApiV2Service(TelviDorHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Posts the full completion object. SerializeObject takes object, so all properties of the
        /// runtime type behind ICompleteOrderDto are written, not just those of the interface.
        /// </summary>
        public async Task<CreatedOrUpdatedOrderResult> CompleteOrder(ICompleteOrderDto completeOrderDto)
        {
            string url = $"orderv3/complete";

            var data = new StringContent(JsonConvert.SerializeObject(completeOrderDto), Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, data);
            return JsonConvert.DeserializeObject<CreatedOrUpdatedOrderResult>(await response.Content.ReadAsStringAsync());

        }

        /// <summary>
        /// The order id goes in the route and the cancel request goes in the body. The reply is
        /// read as an order wrapped in Result.
        /// </summary>
        public async Task<Result<OrderDtoResponse>> CancelOrder(int orderId, CancelOrderRequest cancelOrderDto)
        {
            string url = $"orderv3/{orderId}/cancel";

            var data = new StringContent(JsonConvert.SerializeObject(cancelOrderDto), Encoding.UTF8, "application/json");

            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result<OrderDtoResponse>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Completes an order by id alone. An empty JSON body is PUT to a "complete" route that
        /// carries the id, unlike CompleteOrder's POST with a full body, and the reply type also
        /// differs from CompleteOrder's.
        /// </summary>
        public async Task<Result<OrderDtoResponse>> FastCompleteOrder(int orderId)
        {
            string url = $"orderv3/{orderId}/complete";

            var data = new StringContent("", Encoding.UTF8, "application/json");

            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result<OrderDtoResponse>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same flow as CompleteOrder but on the complete-with-debt route. It takes a
        /// CreateDebtOrderDto and returns the same CreatedOrUpdatedOrderResult.
        /// </summary>
        public async Task<CreatedOrUpdatedOrderResult> CompleteOrderWithDebt(CreateDebtOrderDto order)
        {
            string url = $"orderv3/complete-with-debt";

            var data = new StringContent(JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, data);
            return JsonConvert.DeserializeObject<CreatedOrUpdatedOrderResult>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Sends an empty PUT to the restore route. Whether the order came back is read only from
        /// the returned Result.
        /// </summary>
        public async Task<Result> TryRestoreOrder(int orderId)
        {
            string url = $"orderv3/{orderId}/restore";
            var data = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The body is empty, and the order comes back inside Result after the SMS request.
        /// </summary>
        public async Task<Result<OrderDtoResponse>> SendQuavonoSms(int orderId)
        {
            // POST rather than PUT, unlike the other quavono calls in this class.
            string url = $"orderv3/{orderId}/quavono/send-sms";
            var data = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(url, data);
            return JsonConvert.DeserializeObject<Result<OrderDtoResponse>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// As in CreateOrder, the runtime object behind IOrderUpdateDto is serialized in full. The
        /// route carries no id, so the order is identified only by the body.
        /// </summary>
        public async Task<CreatedOrUpdatedOrderResult> UpdateOrder(IOrderUpdateDto orderDTO)
        {
            string url = "orderv3/update";
            var data = new StringContent(JsonConvert.SerializeObject(orderDTO), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);

            return JsonConvert.DeserializeObject<CreatedOrUpdatedOrderResult>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Posts the new order to orderv3/create. Create, update and both complete calls all return
        /// the same CreatedOrUpdatedOrderResult shape.
        /// </summary>
        public async Task<CreatedOrUpdatedOrderResult> CreateOrder(IOrderCreateDto order)
        {
            string url = "orderv3/create";
            var data = new StringContent(JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(url, data);
            return JsonConvert.DeserializeObject<CreatedOrUpdatedOrderResult>(await response.Content.ReadAsStringAsync());
         }

        /// <summary>
        /// A plain read through the typed GetAsync: the prepayment list for the given order comes
        /// straight from it.
        /// </summary>
        public async Task<List<PreOrderPrePaymentGetDto>> GetPreOrderPayment(int orderId)
        {
            string url = $"orderv3/{orderId}/pre-payments";
            return await _httpClient.GetAsync<List<PreOrderPrePaymentGetDto>>(url);
        }

        public async Task<Result<OrderWithRemovedOrderItemDto>> SplitGuestItems(SplitGuestItemRequest splitGuestItemRequest)
        {
            // The route's order id is read from the request, and the whole request, OrderId
            // included, is also sent as the body. For example, OrderId 42 gives
            // orderv3/42/guest/split-item.
            string url = $"orderv3/{splitGuestItemRequest.OrderId}/guest/split-item";

            var data = new StringContent(JsonConvert.SerializeObject(splitGuestItemRequest), Encoding.UTF8, "application/json");

            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result<OrderWithRemovedOrderItemDto>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The order id is passed separately from the request. The reply type pairs the resulting
        /// order data with a CreatedOrUpdatedErrorResult error type.
        /// </summary>
        public async Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> SplitOrderBetweenGuests(int orderId, SplitOrderBetweenGuestsRequest movingGuestItemIntoNewOrderRequest)
        {
            string url = $"orderv3/{orderId}/guest/move-item-into-new-order";

            var data = new StringContent(JsonConvert.SerializeObject(movingGuestItemIntoNewOrderRequest), Encoding.UTF8, "application/json");

            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// SavePrepayment and SaveOrderPayments take the same OrderPrepaymentRequest and differ in
        /// route (handle-prepayment vs handle-order-payment) and in reply. This one returns the
        /// resulting payments.
        /// </summary>
        public async Task<Result<IEnumerable<PaymentOrderDto>>> SavePrepayment(OrderPrepaymentRequest orderPrepaymentRequest)
        {
            string url = $"orderv3/{orderPrepaymentRequest.OrderId}/handle-prepayment";
            var data = new StringContent(JsonConvert.SerializeObject(orderPrepaymentRequest), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result<IEnumerable<PaymentOrderDto>>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Sends the same request type as SavePrepayment, but to handle-order-payment, and returns
        /// a bare Result with no payment data.
        /// </summary>
        public async Task<Result> SaveOrderPayments(OrderPrepaymentRequest orderPaymentRequest)
        {
            string url = $"orderv3/{orderPaymentRequest.OrderId}/handle-order-payment";
            var data = new StringContent(JsonConvert.SerializeObject(orderPaymentRequest), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Both route segments come from the request: FromTableOrderId 15 and ToTableId 4 give
        /// orderv3/15/guest/items/move-to-table/4. The whole request is also sent as the body.
        /// </summary>
        public async Task<Result> MoveOrderItemsToExistingOrder(MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest)
        {
            string url = $"orderv3/{moveGuestToExistingOrderRequest.FromTableOrderId}/guest/items/move-to-table/{moveGuestToExistingOrderRequest.ToTableId}";
            var data = new StringContent(JsonConvert.SerializeObject(moveGuestToExistingOrderRequest), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The table id in the route comes from the request. The reply uses the same
        /// ResultWithError shape as SplitOrderBetweenGuests.
        /// </summary>
        public async Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> UnionTables(UnionTablesRequest unionTablesRequest)
        {
            string url = $"orderv3/table/{unionTablesRequest.TableId}/union";
            var data = new StringContent(JsonConvert.SerializeObject(unionTablesRequest), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Pairs with UnionTables on the same table route prefix, but ends in "separate" and
        /// returns a SeparateUnionedResponse inside Result.
        /// </summary>
        public async Task<Result<SeparateUnionedResponse>> SeparateTables(SeparateUnionedTableDto separateUnionedTableDto)
        {
            string url = $"orderv3/table/{separateUnionedTableDto.TableId}/separate";
            var data = new StringContent(JsonConvert.SerializeObject(separateUnionedTableDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result<SeparateUnionedResponse>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// One of the quavono calls sent as a PUT with an empty JSON body. Only the order id in the
        /// route selects what is cancelled.
        /// </summary>
        public async Task<Result> CancelQuavonoPayment(int orderId)
        {
            string url = $"orderv3/{orderId}/quavono/cancel";
            var data = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// An empty PUT to update-status. The quavono state comes back as a QuavonoOrderStatusDto
        /// inside Result.
        /// </summary>
        public async Task<Result<QuavonoOrderStatusDto>> UpdateQuavonoStatus(int orderId)
        {
            string url = $"orderv3/{orderId}/quavono/update-status";
            var data = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result<QuavonoOrderStatusDto>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// An empty PUT, so the order id in the route is the only input the server gets.
        /// </summary>
        public async Task<Result> ReleaseAwaitingTableOrder(int orderId)
        {
            string url = $"orderv3/{orderId}/table/release";
            var data = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The DTO comes first and the original order id second. The id goes in the route and the
        /// DTO in the body.
        /// </summary>
        public async Task<Result> TransferOrderItemsToAnotherOrder(TransferOrderItemsToAnotherTableDto transferOrderItemsToAnotherTableDto, int originalOrderId)
        {
            string url = $"orderv3/{originalOrderId}/items/transfer";
            var data = new StringContent(JsonConvert.SerializeObject(transferOrderItemsToAnotherTableDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// As in SetServicePercentage, the DTO comes first and the order id second. The id forms
        /// the route and the DTO the body.
        /// </summary>
        public async Task<Result> SetDiscount(SetDiscountDto setDiscountDto, int orderId)
        {
            string url = $"orderv3/{orderId}/discount";
            var data = new StringContent(JsonConvert.SerializeObject(setDiscountDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same shape as SetDiscount, on the service-percentage route.
        /// </summary>
        public async Task<Result> SetServicePercentage(SetServicePercentageDto setServicePercentageDto, int orderId)
        {
            string url = $"orderv3/{orderId}/service-percentage";
            var data = new StringContent(JsonConvert.SerializeObject(setServicePercentageDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Uses POST, unlike the PUT calls for other changes to an existing order. The route's
        /// order id is read from the DTO, which is also sent in full as the body.
        /// </summary>
        public async Task<Result> ReturnOrder(ReturnOrderDto returnOrderDto)
        {
            string url = $"orderv3/{returnOrderDto.OrderId}/return";
            var data = new StringContent(JsonConvert.SerializeObject(returnOrderDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Uses DELETE, so no body is sent. The order id in the route names the precheque, and the
        /// reply is still read as a Result.
        /// </summary>
        public async Task<Result> CancelPrecheque(int orderId)
        {
            string url = $"orderv3/{orderId}/precheque";
            var response = await _httpClient.DeleteAsync(url);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }
    }
}
