/*
 * Completes dine-in ("hall") orders on top of the shared order-completion view model, which
 * supplies the services, cart and tax and completion flags. PostOrder packs the order, its
 * payments, the customer, the cart's removed items and kitchen comment into one OrderDTO, logs it
 * and sends it through the V2 order API. The other overrides report no table and the Hall order
 * type, and hide the service option once navigation finishes.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class CompleteHallOrderViewModel : CompleteOrderViewModelBase
    {
        public CompleteHallOrderViewModel(VATStore vATStore,
            CalcNavigationStore calcNavigationStore,
            CartNavigationStore cartNavigationStore,
            IDialogNavigationService dialogNavigationService,
            IOrderApiService orderApiService,
            IOrderApiV2Service orderApiV2Service,
            IAccountStore accountStore,
            ICustomerApiService customerApiService,
            IPrintService printService,
            IOrderNumberApiService orderNumberApiService,
            IOrderTypePercentApiService orderTypePercentApiService,
            IApplicationSettingService applicationSettingService,
            IApplicationVisibilityController applicationVisibilityController,
            INotificationService notificationService,
            ILogger<CompleteHallOrderViewModel> logger)
            : base(vATStore, calcNavigationStore, cartNavigationStore, dialogNavigationService, orderApiService, orderApiV2Service, accountStore, customerApiService, orderNumberApiService, applicationSettingService, printService, orderTypePercentApiService, applicationVisibilityController, notificationService, logger)
        {}

        /// <summary>
        /// Returns the API's Result unchanged. A null customerAddress leaves the DTO's address null
        /// through the null-conditional access.
        /// </summary>
        public override async Task<Result<OrderDtoResponse>> PostOrder(OrderAndPayment orderAndPayment,
           Customer customer, CustomerAddress customerAddress)
        {
            var order = orderAndPayment.Order;

            // SendTax is true only when tax is shown, sending is requested and the cart's order
            // was not already sent. For example, ShowTax and SendTax both true on an already-sent
            // order gives false.
            var dto = new OrderDTO
            {
                CustomerOrderDto = new CustomerOrderDto
                {
                    CustomerPhoneNumber = customer.PhoneNumber,
                    CustomerName = customer.FIO,
                    CustomerAddress = customerAddress?.Address
                },
                Order = order,
                RemovedOrderItems = Cart.RemovedProducts.Build(order.Id, WorkerId),
                CommentToKitchen = Cart.KitchenComment,
                SendTax = ShowTax && SendTax && !Cart.CurrentOrderSendedToTax,
                InstantlyCompleteOrder = InstantlyCompleteOrder,
                PaymentOrderDtos = orderAndPayment.OrderPayments
            };

            // Logging happens before the call, so the DTO is recorded even if posting throws.
            _logger.LogJson(LogLevel.Information, "Создание заказа 'Зал'", dto);

            return await _orderApiV2Service.CompleteTakeAwayOrder(dto);
        }

        /// <summary>
        /// Ignores the store and always turns ShowService off.
        /// </summary>
        public override void OnNavigatedCompleted(CartOrderStore store)
        {
            ShowService = false;
        }

        /// <summary>
        /// Hall orders carry no table here, so this is always null.
        /// </summary>
        public override int? TableId() => null;

        public override OrderType GetOrderType() => OrderType.Hall;
    }
}
