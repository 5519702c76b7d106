/*
 * Turns a built receipt request into VCR API calls for sales, refunds and duplicate prints, and
 * logs each exchange as JSON. Sale and refund both fold order items, discount, service total and
 * delivery into one position list. A refund first looks up the original receipt by the order's VCR
 * id and attaches it. Exceptions about products or labels are rethrown as new instances. On the
 * sale path, HTTP failures are logged and rethrown, and any other error is logged and returned as
 * IsSuccess false.
 */
using TelviDor.Domain.Entities;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Request;
using TelviDor.VCR.Models.Response;
using TelviDor.WebApi.Exceptions;
using TelviDor.WebApi.Extenstions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Regos
{
    public class RegosVCRService : IRegosVCRService
    {
        private readonly IVCRApiService _vCRApiService;
        private readonly ILogger<RegosVCRService> _logger;

        public RegosVCRService(IVCRApiService vCRApiService, ILogger<RegosVCRService> logger)
        {
            _vCRApiService = vCRApiService;
            _logger = logger;
        }

        /// <summary>
        /// Builds a refund from the positions, the request's payments and the fetched original
        /// receipt. Any failure other than the ICPS or barcode exception is logged and returned as
        /// IsSuccess false, HTTP errors included.
        /// </summary>
        public async Task<SaleRecipeResponse> MakeReceiptRefundRequest(TelviDor.VCR.Models.Request.MakeRecipeRequestBase<OrderItem> makeRecipeRequestBase)
        {
            var serviceTotal = makeRecipeRequestBase.ServiceTotal;
            var discountPercent = makeRecipeRequestBase.DiscountPercent;
            var deliverPrice = makeRecipeRequestBase.DeliverPrice;
            var serviceTitle = makeRecipeRequestBase.ServiceTitle;
            var serviceBarcode = makeRecipeRequestBase.ServiceBarcode;
            var servicePercent = makeRecipeRequestBase.Serviceicps;
            var deliverTitle = makeRecipeRequestBase.DeliverTitle;
            var deliverBarcode = makeRecipeRequestBase.DeliverBarcode;
            var deliveriCps = makeRecipeRequestBase.Delivericps;
            var vatPercent = makeRecipeRequestBase.VATPercent;
            var useVat = makeRecipeRequestBase.UseVAT;
            var code = makeRecipeRequestBase.Code;
            var auth = makeRecipeRequestBase.Auth;
            // Declared outside the try so the catch can log whatever was built. If the failure
            // came earlier, an empty ReceiptRefund is logged instead.
            ReceiptRefund receiptRefund = null;
            try
            {
                var positions = makeRecipeRequestBase
                    .OrderItems
                    .FromOrderItemsToPositions(discountPercent, serviceTotal, deliverPrice,
                    serviceTitle, serviceBarcode, servicePercent, deliverTitle, deliverBarcode, deliveriCps, vatPercent, useVat)
                    .ToList();

                // Looks up the receipt being refunded; its Result is attached so the refund refers
                // to that receipt.
                var receiptInfo = await _vCRApiService.GetReceiptInfo(makeRecipeRequestBase.RegosVCRId, String.Empty, auth);

                receiptRefund = new ReceiptRefund
                {
                    Code = code,
                    Payments = makeRecipeRequestBase.Payments,
                    Positions = positions,
                    ReceiptInfo = receiptInfo.Result
                };

                _logger.LogInformation(receiptInfo.ToString());


                var response = await _vCRApiService.MakeReceiptRefundRequest(receiptRefund, auth);

                // Reply and request are logged only after a reply arrives, so a failed call is
                // logged only through the catch below.
                var responseString = JsonConvert.SerializeObject(response);
                var recipeRequstStr = JsonConvert.SerializeObject(receiptRefund);
                _logger.LogInformation("Response from Regos {0}\n{1}", responseString, recipeRequstStr);

                return response;
            }
            catch (ProductsDoesntContainIcpsOrBarCodeException exc)
            {
                // Rethrown as a new exception carrying the same message and product titles, so the
                // caller can report which products it concerns.
                throw new ProductsDoesntContainIcpsOrBarCodeException(exc.Message, exc.ProductsTitle);
            }
            catch (Exception exc)
            {
                // Message and stack trace are logged together, and control then falls through to
                // the failed response.
                var message = exc.Message + "\n" + exc.StackTrace;
                _logger.LogJsonError("Error while make regos request", receiptRefund ?? new ReceiptRefund(), message);
            }

            return new SaleRecipeResponse { IsSuccess = false };
        }

        /// <summary>
        /// Sale path: the same positions as a refund, plus the cashier name and no receipt lookup.
        /// </summary>
        public async Task<SaleRecipeResponse> MakeReceiptSaleRequest(TelviDor.VCR.Models.Request.MakeRecipeRequestBase<OrderItem> makeRecipeRequestBase)
        {
            var serviceTotal = makeRecipeRequestBase.ServiceTotal;
            var discountPercent = makeRecipeRequestBase.DiscountPercent;
            var deliverPrice = makeRecipeRequestBase.DeliverPrice;
            var serviceTitle = makeRecipeRequestBase.ServiceTitle;
            var servicePercent = makeRecipeRequestBase.Serviceicps;
            var serviceBarcode = makeRecipeRequestBase.ServiceBarcode;
            var deliverTitle = makeRecipeRequestBase.DeliverTitle;
            var deliverBarcode = makeRecipeRequestBase.DeliverBarcode;
            var deliveriCps = makeRecipeRequestBase.Delivericps;
            var vatPercent = makeRecipeRequestBase.VATPercent;
            var useVat = makeRecipeRequestBase.UseVAT;
            var code = makeRecipeRequestBase.Code;
            var auth = makeRecipeRequestBase.Auth;
            ReceiptSale recipeSaleModel = null;
            try
            {
                var positions = makeRecipeRequestBase
                    .OrderItems
                    .FromOrderItemsToPositions(discountPercent, serviceTotal, deliverPrice, serviceTitle, serviceBarcode,
                    servicePercent, deliverTitle, deliverBarcode, deliveriCps, vatPercent, useVat)
                    .ToList();

                recipeSaleModel = new ReceiptSale 
                { 
                    CashierName = makeRecipeRequestBase.CashierName, 
                    Code = code, 
                    Payments = makeRecipeRequestBase.Payments, 
                    Positions = positions 
                };

                var response = await _vCRApiService.MakeReceiptSaleRequest(recipeSaleModel, auth);

                var responseString = JsonConvert.SerializeObject(response);
                var recipeRequstStr = JsonConvert.SerializeObject(recipeSaleModel);
                _logger.LogInformation("Response from Regos {0}\n{1}", responseString, recipeRequstStr);

                return response;
            }
            catch(OrderItemLabelEmptyOrNotEnougthException exc)
            {
                // Rethrown with the same message and product titles so the caller learns which
                // products it concerns.
                throw new OrderItemLabelEmptyOrNotEnougthException(exc.Message, exc.ProductsTitle);
            }
            catch (ProductsDoesntContainIcpsOrBarCodeException exc)
            {
                throw new ProductsDoesntContainIcpsOrBarCodeException(exc.Message, exc.ProductsTitle);
            }
            catch (HttpRequestException exc)
            {                
                // Unlike the refund path, HTTP errors here are logged and then propagated, so the
                // caller sees the failure instead of a plain false.
                _logger.LogJsonError("Error while make regos request", recipeSaleModel ?? new ReceiptSale(), exc.ToString());
                throw exc;
            }
            catch (Exception exc)
            {
                _logger.LogJsonError("Error while make regos request", recipeSaleModel ?? new ReceiptSale(), exc.ToString());
            }

            return new SaleRecipeResponse { IsSuccess = false };
        }

        /// <summary>
        /// Prints a duplicate of a receipt and reduces the reply to its IsSuccess flag. Any
        /// exception is logged and yields IsSuccess false.
        /// </summary>
        public async Task<ResponseRoot> PrintChequeDuplicateRequest(TelviDor.VCR.Models.Request.RecipeDuplicateRequest request, string auth)
        {
            RecipeDuplicateResponseModel recipeDuplicateRequest = null;
            try
            {
                recipeDuplicateRequest = await _vCRApiService.PrintChequeDuplicateRequest(request, auth);

                var responseString = JsonConvert.SerializeObject(recipeDuplicateRequest);
                var recipeRequstStr = JsonConvert.SerializeObject(request);
                _logger.LogInformation("Response from Regos {0}\n{1}", responseString, recipeRequstStr);

                return new ResponseRoot { IsSuccess = recipeDuplicateRequest.IsSuccess };
            }
            catch (Exception exc)
            {
                var message = exc.Message + "\n" + exc.StackTrace;
                // If the call threw, the response is still null and an empty response model is
                // logged with the message.
                _logger.LogJsonError("Error while print duplicate", recipeDuplicateRequest ?? new RecipeDuplicateResponseModel(), message);
            }

            return new ResponseRoot { IsSuccess = false};
        }

        /// <summary>
        /// Forwards to the API service; RegosOrderSender calls it with the device URL before each
        /// sale or refund.
        /// </summary>
        public void SetBaseUri(string baseUri)
        {
            _vCRApiService.SetBaseUri(baseUri);
        }

    }
}
