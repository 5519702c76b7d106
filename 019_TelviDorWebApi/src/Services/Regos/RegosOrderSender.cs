/*
 * Sends an order to a cash register device as a sale or a refund. Both public methods hand the
 * same order to one builder and differ only in the VCR service call they pass as a delegate. The
 * builder needs settings in the memory cache and points the VCR service at the device URL. It
 * converts payments to hundredths, adds the service charge and Basic-style credentials, then sends
 * one request through the delegate.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Response;
using TelviDor.WebApi.Models;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Regos
{
    public class RegosOrderSender : IRegosOrderSender
    {
        private readonly IRegosVCRService _regosVCRService;
        private readonly IMemoryCache _memoryCache;

        public RegosOrderSender(IRegosVCRService regosVCRService,
                                IMemoryCache memoryCache)
        {
            _regosVCRService = regosVCRService;
            _memoryCache = memoryCache;
        }
        /// <summary>
        /// Sale path: the delegate forwards the built request to the sale call, whose result or
        /// exception passes straight back.
        /// </summary>
        public async Task<SaleRecipeResponse> CreateOrderToRegos(RegosModel regosModel)
        {
            return await MakeRegosRequest(regosModel, async (x) =>
            {
                var response = await _regosVCRService.MakeReceiptSaleRequest(x);

                return response;
            });
        }

        /// <summary>
        /// Refund path: the same request goes to the refund call, which also fetches the original
        /// receipt before sending.
        /// </summary>
        public async Task<SaleRecipeResponse> RefundOrderToRegos(RegosModel regosModel)
        {
            return await MakeRegosRequest(regosModel, async (x) => 
            {
                var response = await _regosVCRService.MakeReceiptRefundRequest(x);

                return response;
            });
        }

        /// <summary>
        /// With no settings cached under "Regos" it returns IsSuccess false at once, without
        /// setting the URI or sending anything.
        /// </summary>
        private async Task<SaleRecipeResponse> MakeRegosRequest(RegosModel regosModel, 
                                                                Func<TelviDor.VCR.Models.Request.MakeRecipeRequestBase<OrderItem>, 
                                                                Task<SaleRecipeResponse>> action)
        {
            if (_memoryCache.TryGetValue("Regos", out RegosSetting regosSetting))
            {
                _regosVCRService.SetBaseUri(regosModel.RegosDevice.Url);
                var orderDto = regosModel.Order;
                var orderPayments = orderDto.OrderPayments;
                var payments = new List<Payment>();
                var cashbackApplied = false;

                foreach (OrderPayment orderPayment in orderPayments)
                {
                    // Card and Kaspi are sent as card; every other payment method counts as cash.
                    var paymentType = VcrPaymentType.Cash;
                    if (orderPayment.PaymentMethod == PaymentMethod.Card ||
                        orderPayment.PaymentMethod == PaymentMethod.Kaspi)
                        paymentType = VcrPaymentType.Card;

                    // Cashback is added once, to the first payment line only: with two
                    // payments and a cashback of 50, only the first grows by 50.
                    if(orderDto.Cashback > 0 && !cashbackApplied)
                    {
                        cashbackApplied = true;
                        orderPayment.PaymentAmount += orderDto.Cashback;
                    }
                    // Amounts go out in hundredths and the cast drops any fraction: 12.345 becomes
                    // 1234.5, then 1234.
                    payments.Add(new Payment() { PaymentType = paymentType, Value = (int)(orderPayment.PaymentAmount * 100) });
                }
                // Only items flagged for the service percentage count: 2 × 500 plus 1 × 300 gives
                // 1300, and at 10 percent the service total is 130.
                decimal orderTotal = orderDto.OrderItems.Where(x => x.UseInServicePercentage).Sum(x => x.Price * x.Count);
                decimal servicePrice = orderTotal * orderDto.ServicePercentage / 100;
                // The stored password is decrypted with a fixed key and joined as
                // "login:password". That text is UTF-8 encoded and turned into Base64 for the auth
                // value.
                var key = regosModel.RegosDevice.HashedPassword;
                var ciphertext = Shared.Services.HashDecryptor.DecryptCipherTextToPlainText(key, "REGOS_DECRYPT_KEY_PLACEHOLDER");
                var authBytes = Encoding.UTF8.GetBytes(regosModel.RegosDevice.Login + ":" + ciphertext);
                var authString = Convert.ToBase64String(authBytes);
                // Delivery price is sent only when the order includes it, else 0. Delivery and
                // service titles, barcodes, Icps values and VAT come from the cached settings.
                var saleRecipe = await action(new TelviDor.VCR.Models.Request.MakeRecipeRequestBase<OrderItem>
                {
                    Auth = authString,
                    CashierName = null,
                    Code = orderDto.Id,
                    DeliverBarcode = regosSetting.DeliverBarcode,
                    Delivericps = regosSetting.DeliverIcps,
                    DeliverPrice = orderDto.DeliveryPriceIncluded ? orderDto.DeliverPrice : 0,
                    DeliverTitle = regosSetting.DeliverTitle,
                    DiscountPercent = orderDto.DiscountPercent,
                    OrderItems = orderDto.OrderItems,
                    ServiceTotal = servicePrice,
                    UseVAT = regosSetting.UseVAT,
                    VATPercent = regosSetting.VATPercent,
                    ServiceTitle = regosSetting.ServiceTitle,
                    ServiceBarcode = regosSetting.ServiceBarcode,
                    Serviceicps = regosSetting.ServiceIcps,
                    RegosVCRId = orderDto.RegosVCRId,
                    Payments = payments
                });

                return saleRecipe;
            }

            return new SaleRecipeResponse { IsSuccess = false };
        }

    }
}
