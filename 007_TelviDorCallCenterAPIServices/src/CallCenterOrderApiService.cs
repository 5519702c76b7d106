/*
 * Drives the order workflow on the call-center API: status changes, confirmation, courier
 * assignment, payment, completion, cancellation and lookups. Commands POST or PUT a small JSON
 * body and reduce the reply to a bool from the HTTP status; they catch exceptions and return
 * false. Lookups go through CallCenterHttpClient.GetAsync, which throws on a non-2xx status.
 * LoadNewCreatedOrders and CheckOrder let those exceptions reach the caller, while FilterOrders
 * turns them into a one-row placeholder page. Status changes PUT to "order/{id}/", whereas
 * confirmation PUTs to "orders/{id}/".
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.DTO;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterOrderApiService : ICallCenterOrderApiService
    {
        private readonly ILogger<CallCenterOrderApiService> _logger;
        private readonly CallCenterHttpClient _client;

        public CallCenterOrderApiService(CallCenterHttpClient client, ILogger<CallCenterOrderApiService> logger)
        {
            _client = client;
            _logger = logger;
        }

        /// <summary>
        /// The status string is sent as given inside {"status": ...}; its value is not checked
        /// here.
        /// </summary>
        public async Task<bool> ChangeCallCenterOrderStatus(int callCenterOrderId, string status)
        {
            try
            {
                var uri = $"order/{callCenterOrderId}/";
                var content = new StringContent(JsonConvert.SerializeObject(new { status = status }), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, content);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while ChangeCallCenterOrderStatus {0} id -{1}", ex.Message, callCenterOrderId);
            }
            return false;
        }

        public async Task<IEnumerable<CallCenterFoodPointOrder>> LoadNewCreatedOrders()
        {
            // Returns only orders whose status is "created", taken from the Results member of the
            // envelope.
            var uri = $"orders/?status=created";
            var result = await _client.GetAsync<CallCenterApiParent<IEnumerable<CallCenterFoodPointOrder>>>(uri);
            return result.Results;
        }

        public async Task<CallCenterOrderDto> CheckOrder(int orderId)
        {
            var uri = $"orders/{orderId}/";
            return await _client.GetAsync<CallCenterOrderDto>(uri);
        }

        /// <summary>
        /// Sends {"confirmed":true} or {"confirmed":false}, so the bool parameter is the
        /// confirmation flag, not an HTTP outcome.
        /// </summary>
        public async Task<bool> UpdateOrder(int orderId, bool status)
        {
            var uri = $"orders/{orderId}/";
            var json = JsonConvert.SerializeObject(new { confirmed = status });
            try
            {
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, content);
                return response.IsSuccessStatusCode;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> AttachOrdersToCourier(CallCenterAttachOrderRequest request)
        {
            var uri = $"courier/assign_orders/";
            // stringError holds the reply body so the catch block can log it. It stays empty when
            // the exception occurs before the body is read, for example when the POST itself
            // fails.
            var stringError = string.Empty;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                stringError = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while try attach orders to courier to call center {0} --- {1}", ex.Message, stringError);
            }
            return false;
        }

        /// <summary>
        /// PayDeliverOrder and CompleteOrder both send {"order_id": id} and differ only in path.
        /// With orderId 42 the body is {"order_id":42}.
        /// </summary>
        public async Task<bool> PayDeliverOrder(int orderId)
        {
            var uri = $"change-order-payment-status/";
            var stringError = string.Empty;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new { order_id = orderId }), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                stringError = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while pay deliver order {0} \n {1}", ex.ToString(), stringError);
            }
            return false;
        }

        public async Task<bool> CompleteOrder(int orderId)
        {
            var uri = $"complete-takeaway-order/";
            var stringError = string.Empty;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new { order_id = orderId }), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                stringError = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while pay deliver order {0} \n {1}", ex.ToString(), stringError);
            }
            return false;
        }

        /// <summary>
        /// Parameters are inserted into the query as given. An empty or whitespace phone leaves
        /// phoneNumberFormatted null, which interpolates as an empty string, so the query ends in
        /// "customer_phone=". A phone "79001234567" becomes "%2B79001234567", the URL-encoded form
        /// of "+79001234567". With pageSize 20 and currentPage 3 the query starts
        /// "limit=20&amp;page=3".
        /// </summary>
        public async Task<CallCenterApiParent<List<CallCenterFilteredOrderDto>>> FilterOrders(
           string orderNumber,
           string customerPhoneNumber,
           int currentPage,
           int pageSize)
        {
            var phoneNumberFormatted = string.IsNullOrWhiteSpace(customerPhoneNumber) ? null : $"%2B{customerPhoneNumber}";
            string uri =
                $"order_desktop/?limit={pageSize}&page={currentPage}&order_number={orderNumber}&customer_phone={phoneNumberFormatted}";
            try
            {
                return await _client.GetAsync<CallCenterApiParent<List<CallCenterFilteredOrderDto>>>(uri);
            }
            catch (Exception ex)
            {
                // On failure the caller still gets a page: a single row whose order number,
                // address and phone fields all hold the same fixed error-marker text.
                _logger.LogError("Error while FilterOrders {0}", ex.Message);
                return new CallCenterApiParent<List<CallCenterFilteredOrderDto>>()
                {
                    Results = new List<CallCenterFilteredOrderDto>()
                    {
                        new CallCenterFilteredOrderDto(){ OrderNumber = "Ошибка", CustomerAddress = "Ошибка", CustomerPhoneNumber = "Ошибка" }
                    }
                };
            }
        }

        /// <summary>
        /// Unlike the other POST commands here, the reply body is not read or logged; only the
        /// status decides the result.
        /// </summary>
        public async Task<bool> CancelOrder(int orderId)
        {
            var uri = $"cancel-order/";
            var stringError = string.Empty;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new { order_id = orderId }), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
            return false;
        }
    }
}
