/*
 * Drives the screen for one table's order on top of OrderOperationViewModelBase. Finishing
 * navigation copies the hall, table and title into the cart and seeds the guest count.
 * PlaceOrderInner sends an update or a create request, chosen by whether the order already has an
 * id, and OnSuccess then broadcasts a table-status change over SignalR. The _isDisposed flag is
 * shared by NavigatedBack, OnSuccess and DisposeChild. Because of it, DisposeChild's controller
 * call and guest-count save run at most once, and never after either of the other two.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.Products;
using TelviDor.Domain.Enums;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enums;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.PrintModel;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System.Collections.ObjectModel;
using TelviDor.API.Models;

namespace TelviDor.WPF.ViewModels;

public class TableOperationViewModel : OrderOperationViewModelBase<TableOrder>, IDisposable
{
    #region State

    /// <summary>
    /// Once true, DisposeChild returns at once and sends nothing further for this table.
    /// </summary>
    private bool _isDisposed;

    private string _tableTitle;
    public string TableTitle
    {
        get => _tableTitle;
        set
        {
            SetProperty(ref _tableTitle, value);
        }
    }

    private readonly SignalRService _signalRService;
    private readonly IOrderApiV2Service _orderApiV2Service;
    private readonly IServiceProvider _serviceProvider;
    private readonly IDisposedViewModelController _disposedViewModelController;
    private readonly TableOrdersListViewModelStore _tableOrdersListViewModelStore;

    #endregion
    public TableOperationViewModel(
        ProductCategoryStore productCategoryStore,
        VATStore vATStore,
        GlobalApplicationSettingStore globalApplicationSettingStore,
        SignalRService signalRService,
        CalcNavigationStore calcNavigationStore,
        KeyDownUpStore keyDownUpStore,
        IOrderApiService orderApiService,
        IOrderApiV2Service orderApiV2Service,
        IAccountStore accountStore,
        IServiceProvider serviceProvider,
        IDialogNavigationService dialogNavigationService,
        IPrintService printService,
        IApplicationSettingService applicationSettingService,
        IOrderTypePercentApiService orderTypePercentApiService,
        IDisposedViewModelController disposedViewModelController,
        INotificationService notificationService,
        TableOrdersListViewModelStore tableOrdersListViewModelStore,
        ILogger<TableOperationViewModel> logger) : base(
        accountStore: accountStore,
        dialogNavigationService: dialogNavigationService,
        orderApiService: orderApiService,
        applicationSettingService: applicationSettingService,
        printService: printService,
        orderTypePercentApiService: orderTypePercentApiService,
        logger: logger,
        notificationService: notificationService,
        vATStore: vATStore,
        signalRService: signalRService,
        globalApplicationSettingStore: globalApplicationSettingStore,
        calcNavigationStore: calcNavigationStore,
        productCategoryStore: productCategoryStore,
        keyDownUpStore: keyDownUpStore)
    {
        _signalRService = signalRService;
        _orderApiV2Service = orderApiV2Service;
        _serviceProvider = serviceProvider;
        _disposedViewModelController = disposedViewModelController;
        _tableOrdersListViewModelStore = tableOrdersListViewModelStore;
        OrderedProducts = new ObservableCollection<ProductViewModel>();

        // These buttons are enabled only while CanModifyOrderIfItLocked is true. Prism
        // re-evaluates them when that property raises a change.
        AddGuestCountCommand = new DelegateCommand(ExecuteAddGuestCountCommand).ObservesCanExecute(() => CanModifyOrderIfItLocked);
        RemoveGuestCountCommand = new DelegateCommand(ExecuteRemoveGuestCountCommand).ObservesCanExecute(() => CanModifyOrderIfItLocked);
        SplitTicketCommand = new DelegateCommand(ExecuteSplitTicketCommand);
        ShouldPrintOrder = false;
    }

    public bool ShowServiceInformation => _applicationSettingService.ApplicationSetting.ShowServicePercentageInTable;
    /// <summary>
    /// Both totals recalculate the cart on every read. Being computed, they refresh in bindings
    /// only when OnPropertyChanged is raised for them by name.
    /// </summary>
    public decimal TotalWithServicePercentage => Cart.Recalculate().PayedTotal;
    public decimal ServiceTotal => Cart.Recalculate().ServiceTotal;
    public DelegateCommand AddGuestCountCommand { get; set; }
    public DelegateCommand RemoveGuestCountCommand { get; set; }
    public DelegateCommand SplitTicketCommand { get; set; }

    private void ExecuteSplitTicketCommand()
    {
        // Splitting needs an order that is already saved, so a new cart opens no dialog.
        if (Cart.IsNewOrder)
            return;

        _dialogNavigationService.ShowDialog<SplitTicketViewModel, CartOrderStore>(
            dataContext: Cart,
            ((callback) =>
            {
                // After a successful split, the table screen is left on the UI thread.
                if (callback.IsSuccess)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NavigatedBack();
                    });
                }
            }));
    }

    #region Command Handlers
    /// <summary>
    /// Starts at 1, the same value OnNavigateCompleted gives a table with no order yet.
    /// </summary>
    private int _guestCount = 1;
    public int GuestCount
    {
        get => _guestCount;
        set
        {
            SetProperty(ref _guestCount, value);
        }
    }

    private void ExecuteRemoveGuestCountCommand()
    {
        // Removing at zero leaves zero, so this command never makes the count negative.
        if (GuestCount == 0)
        {
            return;
        }
        GuestCount = GuestCount - 1;
    }

    public override void NavigatedBack()
    {
        // Setting the flag first stops a later DisposeChild from repeating the controller call or
        // saving the guest count.
        _isDisposed = true;
        // CompleteOrderWhenSuccess sets NavigateBackWhenOperateWithOrder, and in that case the
        // controller is not told that this table operation is being disposed.
        if (!NavigateBackWhenOperateWithOrder)
        {
            _disposedViewModelController.TableOperationIsBeingDisposed(TableId);
        }

        // Both the store and the list view model are fetched before the dispatcher call, so only
        // the view swap itself runs on the UI thread.
        var store = _serviceProvider.GetRequiredService<TableNavigationStore>();
        var vm = _tableOrdersListViewModelStore.GetViewModel();
        Application.Current.Dispatcher.Invoke(() =>
        {
            store.CurrentViewModel = vm;
        });
    }

    private void ExecuteAddGuestCountCommand()
    {
        GuestCount = GuestCount + 1;
    }

    protected override async Task OnSuccess(OrderDtoResponse order)
    {
        // PlaceOrderInner has already copied GuestCount into the order, so the flag stops
        // DisposeChild from sending it again.
        _isDisposed = true;
        await _signalRService.SendTableMessage(new TableMessage
        {
            TableId = TableId,
            TableMessageType = TableMessageType.ChangeTableStatus
        });
    }

    protected override async Task<Result<OrderDtoResponse>> PlaceOrderInner(OrderAndPayment preparedOrder)
    {
        preparedOrder.Order.GuestCount = GuestCount;
        // A positive id means an existing order. Its update also carries the removed items, built
        // against that id and WorkerId, and the payments. A new order is created with only the
        // kitchen comment and the completion flag.
        if (preparedOrder.Order.Id > 0)
        {
            var orderData = new OrderDTO
            {
                Order = preparedOrder.Order,
                RemovedOrderItems = Cart.RemovedProducts.Build(preparedOrder.Order.Id, WorkerId),
                CommentToKitchen = Cart.KitchenComment,
                InstantlyCompleteOrder = InstantlyCompleteOrder,
                PaymentOrderDtos = preparedOrder.OrderPayments,
            };
            _logger.LogJson(LogLevel.Information, "На кухню 'Стол' ", orderData);
            return await _orderApiV2Service.UpdateTableOrder(orderData);
        }
        else
        {
            var orderData = new CreateOrderDesktopRequest
            {
                CommentToKitchen = Cart.KitchenComment,
                Order = preparedOrder.Order,
                InstantlyCompleteOrder = InstantlyCompleteOrder
            };
            _logger.LogJson(LogLevel.Information, "На кухню 'Стол' ", orderData);
            return await _orderApiV2Service.CreateTableOrder(orderData);
        }
    }

    protected override void OnNavigateCompleted(TableOrder model)
    {
        Cart.SetHall(model.Hall).SetTableModelId(model.TableModelId).SetTableTitle(model.TableTitle);

        var guestCount = Cart.GuestCount;
        // An OrderId of 0 marks a table with no order. It takes the hall's percentage as the
        // service percentage and starts at 1 guest. An existing order keeps the cart's count, so
        // an order saved with 4 guests shows 4.
        if (model.OrderId == 0)
        {
            Cart.ServicePercentage = Cart.Hall.Percent;
            guestCount = 1;
        }

        // The totals are notified too, because the service percentage may have just changed.
        Application.Current.Dispatcher.Invoke(() =>
        {
            GuestCount = guestCount;
            TableTitle = model.TableTitle;
            OnPropertyChanged(nameof(TotalWithServicePercentage));
            OnPropertyChanged(nameof(ServiceTotal));
        });
    }

    protected override void ExecuteCompleteOrderCommand()
    {
        var vm = _serviceProvider.GetRequiredService<TableOrderCompleteViewModel>();

        var store = _serviceProvider.GetRequiredService<CartNavigationStore>();

        // The completion view becomes current before it receives the cart and
        // CompleteOrderWhenSuccess as its callback.
        store.CurrentViewModel = vm;

        vm.OnNavigatedTo(new OrderNavigationParameter(
            Cart,
            CompleteOrderWhenSuccess
            ));
    }

    public override void DisposeChild()
    {
        if (_isDisposed)
            return;

        if (TableId == 0)
            System.Diagnostics.Debugger.Break();

        _disposedViewModelController.TableOperationIsBeingDisposed(TableId);

        // The guest count is saved only if it changed, the order exists and it may be modified.
        // For example, with a cart count of 2, GuestCount 3 and OrderId 15, SetGuestCount receives
        // 3 for order 15. The call runs on the thread pool and its result is discarded.
        if (Cart.GuestCount != GuestCount && Cart.OrderId > 0 && CanModifyOrderIfItLocked)
        {
            var model = new GuestCountModel
            {
                GuestCount = GuestCount,
                OrderId = Cart.OrderId
            };
            _ = Task.Run(async () =>
                {
                    return await _orderApiService.SetGuestCount(model);
                });
        }
        // Set last, so a second call returns at the guard.
        _isDisposed = true;
    }

    private void CompleteOrderWhenSuccess()
    {
        // Set before NavigatedBack, which reads it to skip the controller call.
        NavigateBackWhenOperateWithOrder = true;
        NavigatedBack();
    }

    public override void OnOrderItemChanged()
    {
        // Item changes alter the cart, so both computed totals are re-announced to bindings.
        OnPropertyChanged(nameof(TotalWithServicePercentage));
        OnPropertyChanged(nameof(ServiceTotal));
    }
    #endregion
}
