/*
 * Keeps the shared Orders list in step with live order edits pushed through SignalRService. The
 * constructor subscribes two handlers, and DisposeChild must remove them. While subscribed, the
 * service's event holds a reference to this view model. A changing event either adds a new order
 * at the top of the list or updates one product line of an order already listed. A cancel event
 * removes the order with the same GuidId. Both handlers marshal to the UI dispatcher and take
 * _orderLock, which is shared with the base class.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class RealTimeOrderChangingViewModel : OrderedProductsListViewModelBase
    {
        public RealTimeOrderChangingViewModel(
            SignalRService signalRService,
            IAccountStore accountStore,
            IOrderApiService orderApiService,
            IDialogNavigationService dialogNavigationService,
            IApplicationSettingService applicationSettingService,
            IPrintApiService printApiService,
            IPersonalOrderApiService personalOrderApiService,
            IPrintService printService,
            IProductApiService productApiService)
            : base(signalRService,
            accountStore,
            orderApiService,
            dialogNavigationService,
            applicationSettingService,
            printApiService,
            personalOrderApiService,
            printService,
            productApiService)
        {
            // Subscribed here and unsubscribed in DisposeChild; the two must stay paired.
            _signalRService.OrderItemChangingEvent += OrderItemChangingEvent;
            _signalRService.OrderItemChangingCanceledEvent += OrderItemChangingCanceledEvent;
        }

        private void OrderItemChangingCanceledEvent(RealTimeOrderCanceled realTimeOrderCanceled)
        {
            // The lookup and the removal run under _orderLock on the UI thread, as in the changing
            // handler, because Orders is bound to the view.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_orderLock)
                {
                    // Orders are matched by GuidId. An unknown id, for example one already
                    // removed, makes the handler do nothing.
                    OrderedProduct order = Orders.FirstOrDefault(x => x.GuidId == realTimeOrderCanceled.Id);
                    if (order != null)
                    {
                        Orders.Remove(order);
                    }
                }
            });

        }

        private void OrderItemChangingEvent(RealTimeOrderChangingDto realTimeOrderChangingDto)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_orderLock)
                {
                    // An order not yet listed is built from the event's full Products list. For an
                    // order already listed, only CurrentProductChanged is applied.
                    var existedOrder = Orders.FirstOrDefault(x => x.GuidId == realTimeOrderChangingDto.Id);
                    if (existedOrder == null)
                    {
                        var newItems = PrepareItems(realTimeOrderChangingDto.Products);

                        var newOrder = new OrderedProduct
                        {
                            Created = realTimeOrderChangingDto.CreatedAt,
                            GuidId = realTimeOrderChangingDto.Id,
                            OrderItems = new System.Collections.ObjectModel.ObservableCollection<OrderedProductItem>(newItems)
                        };
                        // The order is inserted only if PrepareItems returns at least one item, so
                        // an event that yields no items adds nothing.
                        if (newItems.Any())
                        {
                            // Index 0 puts the most recent order first.
                            Orders.Insert(0,newOrder);
                        }
                    }
                    else
                    {
                        // Lines are matched by ProductId alone, so each order holds at most one
                        // line per product through this path.
                        var existedOrderItem = existedOrder.OrderItems.FirstOrDefault(x => x.ProductId == realTimeOrderChangingDto.CurrentProductChanged.ProductId);
                        if (existedOrderItem == null)
                        {
                            var newOrderItem = PrepareItems(new OrderedProductItemDto[] { realTimeOrderChangingDto.CurrentProductChanged }).FirstOrDefault();
                            if (newOrderItem != null)
                            {
                                existedOrder.OrderItems.Add(newOrderItem);
                            }
                        }
                        else
                        {
                            // The count is replaced rather than added to: a line at 2 that
                            // receives Count 3 ends at 3, not 5.
                            existedOrderItem.Count = realTimeOrderChangingDto.CurrentProductChanged.Count;
                        }
                    }
                }
            });
        }
        public override void DisposeChild()
        {
            _signalRService.OrderItemChangingEvent -= OrderItemChangingEvent;
            _signalRService.OrderItemChangingCanceledEvent -= OrderItemChangingCanceledEvent;
        }

    }
}
