/*
 * Sends order, call-center courier, Quavono payment and Qrchik command events to the
 * synchronization service over a shared SynchronizationHttpClient. Each call builds a relative
 * path and serializes its argument with Newtonsoft.Json into UTF-8 JSON StringContent. It then
 * issues a PUT or POST, or a typed GET for status. Every call except OrderCompleted deserializes
 * the reply body into a ResponseResult shape. Some methods catch any exception and return a failed
 * result, most of them logging it first. The Quavono create, pay, SMS, cancel, validate and status
 * calls and OrderReady let exceptions reach the caller. The methods share only the client and the
 * logger, so they can be called in any order.
 */
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Services
{
    public class SynchronizationOrderApiService : ISynchronizationOrderApiService
    {
        private readonly SynchronizationHttpClient _client;
        /// <summary>
        /// Used only inside catch blocks to record the full exception text.
        /// </summary>
        private readonly ILogger<SynchronizationOrderApiService> _logger;

        public SynchronizationOrderApiService(SynchronizationHttpClient client, ILogger<SynchronizationOrderApiService> logger)
        {
            _client = client;
            _logger = logger;
        }

        /// <summary>
        /// Only the status code decides the outcome and the reply body is never read. A thrown
        /// exception becomes a fail carrying Constants.ExternalServerError, unlike a non-success
        /// status, which yields plain Result.Fail.
        /// </summary>
        public async Task<Result> OrderCompleted(int orderId, OrderCompletedRequest orderCompletedRequest)
        {
            var uri = $"order/external/{orderId}/completed";
            try
            {
                var httpContent = new StringContent(JsonConvert.SerializeObject(orderCompletedRequest), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                // IsSuccessStatusCode covers 200 through 299, so a 201 is Success and a 404 or 500
                // is Fail.
                return response.IsSuccessStatusCode ? Result.Success : Result.Fail;
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                return Result.CreateFail(Constants.ExternalServerError);
            }
        }

        /// <summary>
        /// The request object is sent as-is and the reply body is parsed regardless of status. Any
        /// exception, including one from a malformed reply, is logged and mapped to a generic
        /// "Error" result.
        /// </summary>
        public async Task<ResponseResult> AssignOrder(CallCenterAttachOrderRequest callCenterAttachOrderRequest)
        {
            var uri = $"callCenterOrder/assign-courier";
            try
            {
                var httpContent = new StringContent(JsonConvert.SerializeObject(callCenterAttachOrderRequest), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                return ResponseResult.CreateError("Error");
            }
        }

        public async Task<ResponseResult> UnAssignOrder(IEnumerable<int> orderIdList)
        {
            var uri = $"callCenterOrder/unassign-courier";
            try
            {
                // The ids go out as a bare JSON array: ids 3, 5 and 8 give [3,5,8], and an empty
                // sequence gives [].
                var httpContent = new StringContent(JsonConvert.SerializeObject(orderIdList), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                // Unlike AssignOrder, this catch returns the generic error without writing to the
                // logger.
                return ResponseResult.CreateError("Error");
            }
        }

        /// <summary>
        /// Has no try/catch, so transport failures and unparsable replies propagate to the caller
        /// as exceptions.
        /// </summary>
        public async Task<ResponseResult<QuavonoOrderDto>> CreateQuavonoOrder(OrderDto orderdto)
        {
            var uri = $"order/quavono";
            var httpContent = new StringContent(JsonConvert.SerializeObject(orderdto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, httpContent);
            return JsonConvert.DeserializeObject<ResponseResult<QuavonoOrderDto>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The provider's error (QuavonoErrorDetail) is read from the same body as the success
        /// payload, inside QuavonoPaymentResponse.
        /// </summary>
        public async Task<ResponseResult<QuavonoPaymentResponse>> PayQuavonoOrder(QuavonoOrderPaymentDto quavonoOrderPaymentDto)
        {
            var uri = $"order/quavono/pay";
            var httpContent = new StringContent(JsonConvert.SerializeObject(quavonoOrderPaymentDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, httpContent);
            return JsonConvert.DeserializeObject<ResponseResult<QuavonoPaymentResponse>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<ResponseResult> SendQuavonoSms(int orderArticulId)
		{
            // The id is placed in the path with a trailing slash, e.g. 42 gives
            // "order/42/quavono/send-sms/".
            var uri = $"order/{orderArticulId}/quavono/send-sms/";
            // An empty string with a JSON media type sends a Content-Type header and a zero-length
            // body, so the path alone identifies the order.
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, httpContent);
            return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
        }

        public async Task<ResponseResult> QrchikCommandAccepted(int commandId)
        {
            // The command is acknowledged by a PUT with an empty body, and only the command id in
            // the path carries information.
            var uri = $"order/qrchik/commands/{commandId}/accept";
            try
            {
                var httpContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                // A fixed message replaces the exception details, which go only to the log.
                return ResponseResult.CreateError("Что то пошло не так ");
            }
        }

        public async Task<ResponseResult> QrchikCommandRejected(int commandId, int errorCode, string message)
        {
            var uri = $"order/qrchik/commands/{commandId}/reject";
            try
            {
                // For errorCode 2 and message "timeout" the body is
                // {"ErrorCode":2,"Message":"timeout"}, and with Newtonsoft defaults a null message
                // is sent as "Message":null.
                var httpContent = new StringContent(
                    JsonConvert.SerializeObject(
                        new QrchikCommandRejectRequest()
                        {
                            ErrorCode = errorCode,
                            Message = message
                        }
                    ), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                return ResponseResult.CreateError("Что то пошло не так ");
            }
        }

        public async Task<ResponseResult> QuavonoOrderPaymentAccepted(string orderId)
        {
            // The id is concatenated without URL encoding, so "A1" gives
            // "order/quavono/A1/payment-accept", while a '/' or '?' inside the id would change the
            // path.
            var uri = "order/quavono/"+ orderId + "/payment-accept";
            try
            {
                var httpContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                return ResponseResult.CreateError("Что то пошло не так ");
            }
        }

        public async Task<ResponseResult> TookByCourier(int orderId)
        {
            var uri = $"order/{orderId}/took-by-courier";
            try
            {
                var httpContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, httpContent);
                return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                // Unlike the Qrchik handlers, this catch also passes Constants.ExternalServerError
                // alongside the message.
                return ResponseResult.CreateError("Что то пошло не так", Constants.ExternalServerError);
            }
        }

        public async Task<ResponseResult> OrderReady(ExternalOrderReadyDto externalOrderReadyDto)
        {
            // OnlineOrderId is read from the DTO before any request is made, so a null DTO throws
            // NullReferenceException here. The same value also travels in the serialized body.
            var uri = $"order/external/{externalOrderReadyDto.OnlineOrderId}/ready";
            var httpContent = new StringContent(
                JsonConvert.SerializeObject(externalOrderReadyDto), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, httpContent);
            return JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
        }

        public async Task<ResponseResult<QuavonoCanceledResponse, QuavonoErrorDetail>> CancelQuavonoPayment(int orderId)
        {
            // Cancellation is a PUT with an empty body, in contrast to the other Quavono actions,
            // which POST.
            var uri = $"order/{orderId}/quavono/cancel/";
			var httpContent = new StringContent("", Encoding.UTF8, "application/json");
			var response = await _client.PutAsync(uri, httpContent);
			// The reply is parsed into the two-argument ResponseResult whose second type argument
			// is QuavonoErrorDetail, so provider errors arrive typed in the same body.
			return JsonConvert.DeserializeObject<ResponseResult<QuavonoCanceledResponse, QuavonoErrorDetail>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<ResponseResult<QuavonoStatus>> GetQuavonoStatus(int orderId)
        {
            var uri = $"order/{orderId}/quavono/status/";
            // Unlike GetMovement-style reads, the status comes wrapped in a ResponseResult
            // envelope.
            return await _client.GetAsync<ResponseResult<QuavonoStatus>>(uri);
        }

		/// <summary>
		/// Single round trip combining creation and payment; failures come back in
		/// QuavonoErrorDetail or as exceptions.
		/// </summary>
		public async Task<ResponseResult<QuavonoCreateAndPayResponse, QuavonoErrorDetail>> CreateAndPayQuavonoOrder(CreateAndPayQuavonoOrderDto createAndPayQuavonoOrderDto)
		{
			var uri = "order/quavono/create-and-pay/";
			var httpContent = new StringContent(JsonConvert.SerializeObject(createAndPayQuavonoOrderDto), Encoding.UTF8, "application/json");
			var response = await _client.PostAsync(uri, httpContent);
			return JsonConvert.DeserializeObject<ResponseResult<QuavonoCreateAndPayResponse, QuavonoErrorDetail>>(await response.Content.ReadAsStringAsync());
		}

        public async Task<ResponseResult<object, ValidatedQuavonoOrderErrorResponseDto>> ValidateQuavonoOrder(ValidateQuavonoOrderDto validateQuavonoOrderDto)
        {
            // Declared const because the path takes no parameters.
            const string uri = "order/quavono/validate/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(validateQuavonoOrderDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, httpContent);
            // With object as the success type, a success payload deserializes to a JObject or a
            // primitive. Only the error side, ValidatedQuavonoOrderErrorResponseDto, is strongly
            // typed.
            return JsonConvert.DeserializeObject<ResponseResult<object, ValidatedQuavonoOrderErrorResponseDto>>(await response.Content.ReadAsStringAsync());
        }
	}
}
