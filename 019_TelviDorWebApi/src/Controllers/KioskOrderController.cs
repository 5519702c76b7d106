/*
 * Handles a kiosk order posted as a KioskOrderDto within one request. The endpoint creates the
 * order, registers it with the Quavono manager and stores the identifiers it returns, then pays it
 * with the kiosk's QR code as the OTP. If the create, register or pay step fails, the request ends
 * with BadRequest carrying that step's result. After payment, the private HandleKitchen helper
 * prints and announces the order and books stock. The endpoint then writes payment transactions
 * from the stored order payments and answers with a short order summary.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Printing.Models;
using Telvidor.Printing.Services;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Takes a kiosk order through create, register with the Quavono provider, pay, then kitchen,
    /// notification, transaction and stock steps, in that order.
    /// </summary>
    public class KioskOrderController : BaseController
    {
        /// <summary>
        /// Used directly to read the order's payment rows and to build the kitchen print model.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<KioskOrderController> _logger;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly IStockService _stockService;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly IKioskOrderService _kioskOrderService;
        /// <summary>
        /// Sends the kitchen desktop, TV and order print notifications in HandleKitchen.
        /// </summary>
        private readonly INotificationManager _orderChangingManager;
        private readonly IQuavonoManager _quavonoManager;

        public KioskOrderController(TelviDorDbContext telviDorDbContext, ILogger<KioskOrderController> logger, IPaymentTransactionService paymentTransactionService, IStockService stockService, IKitchenPrintService kitchenPrintService, IKioskOrderService kioskOrderService, INotificationManager orderChangingManager, IQuavonoManager quavonoManager)
        {
            _dbContext = telviDorDbContext;
            _logger = logger;
            _paymentTransactionService = paymentTransactionService;
            _stockService = stockService;

            _kitchenPrintService = kitchenPrintService;
            _kioskOrderService = kioskOrderService;
            _orderChangingManager = orderChangingManager;

            _quavonoManager = quavonoManager;
        }


        /// <summary>
        /// Every later step uses result.Value.Id, the id of the order created here, so all steps
        /// act on that one order.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> HandleKisokOrder(KioskOrderDto kioskOrderDto)
        {
            var result = await _kioskOrderService.CreateOrder(kioskOrderDto);
            if (!result.IsSuccess)
                return BadRequest(result);
            // The order returned by CreateOrder is used directly once creation has succeeded.
            var createQuavonoOrderResult = await _quavonoManager.CreateQuavonoOrder(result.Value.Id);

            if (!createQuavonoOrderResult.IsSuccess)
                return BadRequest(createQuavonoOrderResult);

            // Nothing returned by this call is inspected, and the flow moves straight on to
            // payment.
            await _kioskOrderService.InitializeOrderWithQuavono(createQuavonoOrderResult.Value.EvnovikOrderId,
                                                               createQuavonoOrderResult.Value.QuavonoOrderId,
                                                               createQuavonoOrderResult.Value.CheckoutUrl,
                                                               createQuavonoOrderResult.Value.ShortLink,
                                                               kioskOrderDto.QrCode,
                                                               createQuavonoOrderResult.Value.SynchronizationOrderId, result.Value.Id);

            // The QR code scanned at the kiosk is sent again here as the OTP, together with the
            // order id rather than the Quavono order id.
            var paymentQuavonoResult = await _quavonoManager.PayQuavonoOrder(new QrOrderQuavonoPayment()
            {
                OrderId = result.Value.Id,
                OTP     = kioskOrderDto.QrCode
            });

            _logger.LogInformation("Kiosk payment result {IsSuccess}", paymentQuavonoResult.IsSuccess);
            if (!paymentQuavonoResult.IsSuccess)
            {
                // The structured entry above records only IsSuccess, so the whole result is
                // serialized here to get its error details into the log.
                _logger.LogError("Kiosk payment error {0}", JsonConvert.SerializeObject(paymentQuavonoResult));
                return BadRequest(paymentQuavonoResult);
            }

            var payment = paymentQuavonoResult.Value.Data;
            // Payment id, system, card type and time from the returned Data are stored on the
            // order before any kitchen work starts.
            await _kioskOrderService.OrderSuccessfullyPayed(result.Value.Id, payment.PaymentId, payment.PaymentSystem,
                                                            payment.CardType, payment.PaymentTime);

            await HandleKitchen(result.Value);


            // Payments are read only after OrderSuccessfullyPayed and HandleKitchen have run, so
            // the list holds whatever rows exist for this order by then.
            var paymentTransactions = await _dbContext.OrderPayments
                                                       .Where(t => t.OrderId == result.Value.Id)
                                                       .ToListAsync();

            // The two nulls and 0m are passed as they are. The callback writes the payment system
            // into the Comment of the transaction it is given, or null if the payment data is
            // absent.
            await _paymentTransactionService.CreateOrderPaymentTransactionsAsync(paymentTransactions, null, null, 0m,
                t => t.Comment = paymentQuavonoResult.Value?.Data?.PaymentSystem);

            // Only creation time, id, number and type go back to the kiosk, with OrderType sent as
            // its integer value.
            var confirmOrderDto = new KioskOrderCreatedResponse
            {
                CreatedAt   = result.Value.CreatedAt,
                Id          = result.Value.Id,
                OrderNumber = result.Value.OrderNumber,
                OrderType   = (int) result.Value.OrderType
            };

            return Ok(Result<KioskOrderCreatedResponse>.CreateSuccess(confirmOrderDto));
        }

        async Task HandleKitchen(KioskOrderCreatedDto kioskOrderCreatedDto)
        {
            var orderType = kioskOrderCreatedDto.OrderType;
            // Only creation time, order number, order type and items come from the order, and the
            // other positions get empty strings and a null.
            var model = new OrderKitchenData(kioskOrderCreatedDto.CreatedAt, "", kioskOrderCreatedDto.OrderNumber, "",
                                             "", "", "", null, orderType,
                                             kioskOrderCreatedDto.OrderItems);
            var kitchenPrintModel = await _dbContext.GenerateKitchenModel(model);
            // Print is not awaited and no result is checked, so the notifications start as soon as
            // it returns.
            _kitchenPrintService.Print(kitchenPrintModel);
            var containerItems = OrderItemContainer.Create(kioskOrderCreatedDto.OrderItems);
            // The Order passed here is built from the DTO, not loaded from the database, so only
            // type, id, number, creation time and total are set on it.
            await _orderChangingManager.NotifyKitchenDesktopOrderCreatedOrUpdated(
                new OrderItemChangingEntity(new Order
                {
                    OrderType   = orderType,
                    Id          = kioskOrderCreatedDto.Id,
                    OrderNumber = kioskOrderCreatedDto.OrderNumber,
                    Created     = kioskOrderCreatedDto.CreatedAt,
                    Total       = kioskOrderCreatedDto.Total
                }, true), containerItems);

            await _orderChangingManager.NotifyTvNewOrder(new OrderForTvRequest(kioskOrderCreatedDto.CreatedAt,
                                                                               kioskOrderCreatedDto.OrderNumber,
                                                                               kioskOrderCreatedDto.Id, false,
                                                                               orderType));
            await _orderChangingManager.PrintOrder(new PrintOrderRequest(kioskOrderCreatedDto.Id));

            // Stock is reduced only after the printing and notifications above complete, so an
            // exception from any of them skips this step.
            await _stockService.MakeOutcomeByOrderId(kioskOrderCreatedDto.Id);
        }
    }
}
