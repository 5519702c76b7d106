/*
 * Take-away variant of the order-completion view model. It reports no table and the TakeAway order
 * type, and hides the service option once navigation completes. PostOrder packs the customer
 * details, the order, the items removed from the cart, the kitchen comment, the tax flag and the
 * payments into one OrderDTO. It logs that DTO as JSON and submits it through the v2 order API's
 * take-away call, returning that call's result. All other work and shared state come from
 * CompleteOrderViewModelBase.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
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
    public class CompleteTakeAwayOrderViewModel : CompleteOrderViewModelBase
    {
        public bool CanSplitTicket { get; set; }

        /// <summary>
        /// Forwards every dependency unchanged. The base constructor takes the order-number and
        /// settings services before the print service, the reverse of this constructor's order, so
        /// keep that order when editing either list.
        /// </summary>
        public CompleteTakeAwayOrderViewModel(
            VATStore vATStore,
            CalcNavigationStore calcNavigationStore,
            CartNavigationStore cartNavigationStore,
            IDialogNavigationService dialogNavigationService,
            IOrderApiService orderApiService,
            IOrderApiV2Service orderApiV2Service,
            IAccountStore accountStore,
            ICustomerApiService customerApiService,
            IPrintService printService,
            IOrderNumberApiService orderNumberApiService,
            IApplicationSettingService applicationSettingService,
            IOrderTypePercentApiService orderTypePercentApiService,
            IApplicationVisibilityController applicationVisibilityController,
            INotificationService notificationService,
            ILogger<CompleteTakeAwayOrderViewModel> logger) : base(
                vATStore,
                calcNavigationStore,
                cartNavigationStore,
                dialogNavigationService,
                orderApiService,
                orderApiV2Service,
                accountStore,
                customerApiService,
                orderNumberApiService,
                applicationSettingService,
                printService,
                orderTypePercentApiService,
                applicationVisibilityController,
                notificationService,
                logger)
        {
        }

        /// <summary>
        /// customer must not be null because its phone number and name are read directly. A null
        /// customerAddress just leaves the address empty.
        /// </summary>
        public async override Task<Result<OrderDtoResponse>> PostOrder(OrderAndPayment orderAndPayment, Customer customer, CustomerAddress customerAddress)
        {
            var orderDTO = new OrderDTO()
                                {
                                   CustomerOrderDto = new CustomerOrderDto
                                                      {
                                                          CustomerPhoneNumber = customer.PhoneNumber,
                                                          CustomerName = customer.FIO,
                                                          CustomerAddress = customerAddress?.Address
                                                      },
                                   Order = orderAndPayment.Order,
                                   RemovedOrderItems = Cart.RemovedProducts.Build(orderAndPayment.Order.Id, WorkerId),
                                   CommentToKitchen = Cart.KitchenComment,
                                   SendTax = ShowTax && SendTax && !Cart.CurrentOrderSendedToTax,
                                   InstantlyCompleteOrder = InstantlyCompleteOrder,
                                   PaymentOrderDtos = orderAndPayment.OrderPayments
                                };

            _logger.LogJson(LogLevel.Information, "Создание заказа 'Собой'", orderDTO);
            return await _orderApiV2Service.CompleteTakeAwayOrder(orderDTO);
        }

        public override void OnNavigatedCompleted(CartOrderStore store)
        {
            ShowService = false;
        }

        /// <summary>
        /// Take-away orders have no table, so the base class gets null here.
        /// </summary>
        public override int? TableId()
        {
            return null;
        }

        public override OrderType GetOrderType()
        {
            return OrderType.TakeAway;
        }
    }
}
