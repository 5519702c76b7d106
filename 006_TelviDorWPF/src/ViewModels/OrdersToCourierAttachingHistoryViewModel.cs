/*
 * Shows a paged history of orders attached to couriers and lets the user ask the API to reset a
 * chosen order's delivery start. Each load requests the current page at the current page size and
 * stores the returned total count in PaginationHelper. It then maps the items into OrderCourier
 * objects and replaces Orders on the UI thread. The page commands shift CurrentPage and reload,
 * and their enabled state follows the helper's HasNext and HasPrevious. A page-size change also
 * reloads, through an event that Dispose unsubscribes. The dialog's size is read from the shared
 * layout store at construction.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class OrdersToCourierAttachingHistoryViewModel : ItemDialogViewModelBase<object>
    {
        #region Services Region
            protected readonly IOrderApiService _orderApiService;
            private readonly INotificationService _notificationService;
        #endregion
        #region Properties Region
            /// <summary>
            /// Replaced as a whole on every load, and SetProperty notifies the view.
            /// </summary>
            private ObservableCollection<OrderCourier> _orders;
            public ObservableCollection<OrderCourier> Orders
            {
                get => _orders;
                set => SetProperty(ref _orders, value);
            }
            /// <summary>
            /// Expression-bodied, so ItemPerPage.GetItemPerPages runs on every read.
            /// </summary>
            public IEnumerable<ItemPerPage> ItemPerPages => ItemPerPage.GetItemPerPages();
            public PaginationHelper PaginationHelper { get; set; } = new PaginationHelper();
            public DelegateCommand NextPage { get; set; }
            public DelegateCommand PreviousPage { get; set; }
            public DelegateCommand<OrderCourier> ReattachOrder { get; set; }
            /// <summary>
            /// These defaults are overwritten in the constructor from HeigthWidthStore.
            /// </summary>
            public double Width { get; set; } = 600;
            public double Height { get; set; } = 600;
            public bool HasNext => PaginationHelper.CurrentPage * PaginationHelper.ItemsPerPage <= 100;
        #endregion
        #region Constructor Region
            public OrdersToCourierAttachingHistoryViewModel(
                HeigthWidthStore heigthWidthStore, 
                ModalNavigationStore storeBase,
                IOrderApiService orderApiService,
                INotificationService notificationService)  : base(storeBase)
            {
                _orderApiService = orderApiService;
                _notificationService = notificationService;
                // ObservesCanExecute re-evaluates the command's enabled state when the observed
                // helper property raises a change.
                NextPage = new DelegateCommand(ExecuteNextPage).ObservesCanExecute(() => PaginationHelper.HasNext);
                PreviousPage = new DelegateCommand(ExecutePreviousPage).ObservesCanExecute(() => PaginationHelper.HasPrevious);
                // Unsubscribed again in Dispose.
                PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;
                ReattachOrder = new DelegateCommand<OrderCourier>(ExecuteReattachOrder);
                // Actual width less half of OneSeventhOfHalfWidth, e.g. 1400 and 100 give 1400 -
                // 50 = 1350.
                Width = heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth / 2;
                Height = heigthWidthStore.LayoutContentHeigth;
                Initialize();
            }
        #endregion
        #region Command & Excute Methods Region
            private async void ExecuteReattachOrder(OrderCourier orderCourier)
            {
                // Only success and the two known error codes below produce a notification; any
                // other failed result shows nothing.
                var result = await _orderApiService.ResestDeliverStart(orderCourier.OrderId);
                if (result.IsSuccess)
                {
                    _notificationService.ShowNotificationWhenSuccess();
                }
                else if(result.ErrorCode == Constants.DeliverTimeToReattachOrderExpired)
                {
                    _notificationService.ShowNotificationWhenError("Не удалось восстновить заказ\nВремя истекло");
                }
                else if (result.ErrorCode == Constants.DeliverEndTimeAlreadySet)
                {
                    _notificationService.ShowNotificationWhenError("Не удалось восстновить заказ\nЗаказ уже был завершен курьером");
                }
            }
            public void PaginationPerPageItemsChanged()
            {
                Initialize();
            }
            private void ExecutePreviousPage()
            {
                OnPropertyChanged(nameof(HasNext));
                // CurrentPage changes before Initialize runs, so the request asks for the new
                // page.
                PaginationHelper.CurrentPage--;
                Initialize();
            }
            private void ExecuteNextPage()
            {
                OnPropertyChanged(nameof(HasNext));
                PaginationHelper.CurrentPage++;
                Initialize();
            }
            public virtual async Task Initialize()
            {
                // Sends CurrentPage and ItemsPerPage as they stand at the call, so any page or
                // size change must come before it.
                var result = await _orderApiService.GetOrdersCouriers(PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage);
                PaginationHelper.ItemsCount = result.ItemsCount;
                // Select is deferred, so this mapping actually runs when the ObservableCollection
                // constructor enumerates it inside the dispatcher call.
                var mapped = result.Items.Select(x => new OrderCourier()
                {
                    ArticulId = x.ArticulId,
                    CourierId = x.CourierId,
                    CourierName = x.CourierName,
                    Created = x.Created,
                    CustomerAddress = x.CustomerAddress,
                    CustomerPhoneNumber = x.CustomerPhoneNumber,
                    DeliverEnd = x.DeliverEnd,
                    DeliverStart = x.DeliverStart,
                    OrderId = x.OrderId,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total,
                });
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Orders = new ObservableCollection<OrderCourier>(mapped);
                });
            }
        #endregion
        #region Dispose Region
            public override void Dispose()
            {
                // Removes the handler added in the constructor before the base cleanup runs.
                PaginationHelper.ItemsPerPageChanged -= PaginationPerPageItemsChanged;
                base.Dispose();
            }
        #endregion
    }
}
