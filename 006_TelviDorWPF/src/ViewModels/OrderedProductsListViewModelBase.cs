/*
 * Keeps a kitchen-style list of ordered products in sync with the server for a chosen set of
 * product groups, products and combo products. The constructor copies the saved selection into
 * private lists, subscribes to SignalR order events and starts LoadData. LoadData fetches the
 * orders and product images, then rebuilds Orders on the UI thread. Live events then add cards,
 * subtract removed quantities or drop canceled orders, and each item passes through the same
 * PrepareItems filter. Selection dialogs replace a list, reload and persist the setting. Changes
 * to Orders after construction run on the dispatcher, and those from live events also take
 * _orderLock.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

#nullable disable
namespace TelviDor.WPF.ViewModels;

/// <summary>
/// Abstract base for order list view models; subclasses can add cleanup through DisposeChild, which
/// Dispose calls before detaching the event handlers.
/// </summary>
public abstract class OrderedProductsListViewModelBase : ViewModelBase
{
    /// <summary>
    /// Photos fetched by LoadData. PrepareItems looks up each item's picture here, so it stays
    /// empty until the first load finishes and items matched before then get no image.
    /// </summary>
    protected IEnumerable<ProductPhoto> _productImages = Enumerable.Empty<ProductPhoto>();
    protected readonly SignalRService _signalRService;
    protected readonly IAccountStore _accountStore;
    protected readonly IOrderApiService _orderApiService;
    protected readonly IDialogNavigationService _dialogNavigationService;
    protected readonly IApplicationSettingService _applicationSettingService;
    protected readonly IPrintApiService _printApiService;
    protected readonly IPersonalOrderApiService _personalOrderApiService;
    protected readonly IPrintService _printService;
    protected readonly IProductApiService _productApiService;
    /// <summary>
    /// Cards shown in the view; one order can appear as several cards, one per GroupNumber.
    /// </summary>
    private ObservableCollection<OrderedProduct> _orders;
    /// <summary>
    /// These private lists hold the working selection copied from the application setting and are
    /// read by PrepareItems and LoadData. Dialog callbacks replace the id lists whole, while the
    /// combo list is edited in place.
    /// </summary>
    private List<int> _productGroupIds;
    private List<int> _productIds;
    private List<int> _printedProductIds;
    private List<ComboProduct> _comboProducts;

    public ObservableCollection<OrderedProduct> Orders
    {
        get
        {
            return this._orders;
        }
        set
        {
            this.SetProperty<ObservableCollection<OrderedProduct>>(ref this._orders, value, nameof(Orders));
        }
    }

    public IEnumerable<int> ProductGroupIds => this._productGroupIds;

    public IEnumerable<int> ProductIds => this._productIds;

    public IEnumerable<int> PrintedProductIds => this._printedProductIds;

    public IEnumerable<ComboProduct> ComboProducts => this._comboProducts;

    public DelegateCommand SelectProductGroupCommand { get; set; }

    public DelegateCommand SelectProductGroupsCommand { get; set; }

    public DelegateCommand SelectPrintProductCommand { get; set; }

    public DelegateCommand GenerateComboProductCommand { get; set; }

    public DelegateCommand RePrintProductsCommand { get; set; }

    public DelegateCommand<OrderedProduct> MakeReadyCommand { get; set; }

    /// <summary>
    /// Guards Orders edits made by the live event handlers; each handler takes it inside
    /// Dispatcher.Invoke.
    /// </summary>
    protected object _orderLock = new object();

    public OrderedProductsListViewModelBase(
      SignalRService signalRService,
      IAccountStore accountStore,
      IOrderApiService orderApiService,
      IDialogNavigationService dialogNavigationService,
      IApplicationSettingService applicationSettingService,
      IPrintApiService printApiService,
      IPersonalOrderApiService personalOrderApiService,
      IPrintService printService,
      IProductApiService productApiService)
    {
      this._signalRService = signalRService;
      this._accountStore = accountStore;
      this._orderApiService = orderApiService;
      this._dialogNavigationService = dialogNavigationService;
      this._applicationSettingService = applicationSettingService;
      this._printApiService = printApiService;
      this._personalOrderApiService = personalOrderApiService;
      this._printService = printService;
      this._productApiService = productApiService;
      // SelectProductGroupCommand opens the product picker, SelectPrintProductCommand edits the
      // printed product list, and SelectProductGroupsCommand edits the group list.
      this.SelectProductGroupCommand = new DelegateCommand(new Action(this.ExecuteSelectProductGroupCommand));
      this.SelectProductGroupsCommand = new DelegateCommand(new Action(this.ExecuteSelectProductGroupsCommand));
      this.MakeReadyCommand = new DelegateCommand<OrderedProduct>(new Action<OrderedProduct>(this.ExecuteMakeReadyCommand));
      this.RePrintProductsCommand = new DelegateCommand(new Action(this.ExecuteRePrintProductsCommand));
      this.SelectPrintProductCommand = new DelegateCommand(new Action(this.ExecuteSelectNonPrintProductCommand));
      this.GenerateComboProductCommand = new DelegateCommand(new Action(this.ExecuteGenerateComboProductCommand));
      // Settings can hold null lists, so each is replaced by an empty sequence before copying. The
      // copies let dialogs change the selection before the setting is saved.
      IEnumerable<int> enumerable1 = this._applicationSettingService.ApplicationSetting.ProductGroupIds;
      IEnumerable<int> enumerable2 = this._applicationSettingService.ApplicationSetting.ProductIds;
      IEnumerable<int> source = this._applicationSettingService.ApplicationSetting.PrintedProductIds;
      IEnumerable<ComboProduct> comboProducts = this._applicationSettingService.ApplicationSetting.ComboProducts;
      if (enumerable1 == null)
        enumerable1 = Enumerable.Empty<int>();
      if (enumerable2 == null)
        enumerable2 = Enumerable.Empty<int>();
      if (source == null)
        source = Enumerable.Empty<int>();
      if (comboProducts == null)
        comboProducts = Enumerable.Empty<ComboProduct>();
      this._productGroupIds = new List<int>(enumerable1);
      this._productIds = new List<int>(enumerable2);
      this._printedProductIds = new List<int>(source);
      this._comboProducts = new List<ComboProduct>(comboProducts);
      this.Orders = new ObservableCollection<OrderedProduct>();
      // Handlers are attached before the first load. They marshal their changes onto the
      // dispatcher, so they can be called from any thread.
      this._signalRService.OrderCreatedOrUpdatedEvent += new Action<TelviDor.Shared.DTO.OrderedProductDto>(this.OrderCreatedOrUpdatedEvent);
      this._signalRService.OrderCancelOrCompleteEvent += new Action<CancelOrCompleteOrderRequest>(this.OrderCancelOrCompleteEvent);
      // The returned task is not awaited, so the constructor returns before any orders are shown.
      // The selection lists are already set at this point, and PrepareItems needs them.
      this.LoadData();
    }

    /// <summary>
    /// Only a cancellation removes a card here; a request for a completed order returns at once.
    /// The lookup runs before the dispatcher call and finds the first card with the OrderId, so
    /// when an order is split into several group cards, one event removes only that one.
    /// </summary>
    protected void OrderCancelOrCompleteEvent(CancelOrCompleteOrderRequest request)
    {
      if (!request.IsCanceled)
        return;
      OrderedProduct existed = this.Orders.FirstOrDefault<OrderedProduct>(x => x.OrderId == request.OrderId);
      Application.Current.Dispatcher.Invoke(() =>
      {
        lock (this._orderLock)
        {
          if (existed == null)
            return;
          this.Orders.Remove(existed);
        }
      });
    }

    /// <summary>
    /// Re-sends barcode labels for every card shown, but only when a barcode printer is enabled and
    /// its address is set. The address setting is read as an IP and a printer name separated by a
    /// space. When that IP equals this machine's local address, it prints directly through the
    /// print service using the printer name. Otherwise it sends a BarCodeRequest carrying the full
    /// address string through the print API. Cards are handled one after another, and each remote
    /// request is awaited before the next.
    /// </summary>
    private async void ExecuteRePrintProductsCommand()
    {
      if (!this._applicationSettingService.ApplicationSetting.UseBarCodePrinter)
        return;
      if (string.IsNullOrWhiteSpace(this._applicationSettingService.ApplicationSetting.BarCodePrinterAddress))
        return;
      if (this.Orders == null)
        return;
      // Reads the setting, not _printedProductIds. PrintedProductSelected writes the setting only
      // after its reload, so the two match once that finishes.
      IEnumerable<int> print = this._applicationSettingService.ApplicationSetting.PrintedProductIds;
      if (print == null)
        print = Enumerable.Empty<int>();
      string[] addresses = this._applicationSettingService.ApplicationSetting.BarCodePrinterAddress.Split(' ');
      string ipaddress = addresses[0];
      string printerName = addresses[1];
      // ToList takes a snapshot, so live events that change Orders during the awaits do not
      // disturb this loop.
      foreach (OrderedProduct order in this.Orders.ToList<OrderedProduct>())
      {
        List<TelviDor.Shared.DTO.OrderItemBarCodeModel> barCodes = new List<TelviDor.Shared.DTO.OrderItemBarCodeModel>();
        foreach (OrderedProductItem item in order.OrderItems)
        {
          // Only items whose product id is in the printed list get a label.
          if (print.Any<int>(z => z == item.ProductId))
            barCodes.Add(new TelviDor.Shared.DTO.OrderItemBarCodeModel()
            {
              Count = item.Count,
              OrderNumber = order.OrderNumber,
              ProductId = item.ProductId,
              ProductTitle = item.ProductTitle
            });
        }
        if (ModelExtensions.GetLocalIpAddress() == ipaddress)
          this._printService.PrintBarCodes(printerName, barCodes);
        else
          await this._printApiService.PrintBarCode(new TelviDor.Shared.Request.BarCodeRequest()
          {
            Items = barCodes,
            BarCodeAddress = this._applicationSettingService.ApplicationSetting.BarCodePrinterAddress,
            OrderNumber = order.OrderNumber
          });
      }
    }

    /// <summary>
    /// A DTO flagged as created becomes a new card; any other DTO is treated as a list of added and
    /// removed quantities.
    /// </summary>
    protected void OrderCreatedOrUpdatedEvent(TelviDor.Shared.DTO.OrderedProductDto order)
    {
      if (order.OrderCreated)
        this.HandleWhenOrderCreated(order);
      else
        this.HandleWhenOrderUpdated(order);
    }

    /// <summary>
    /// Filters the new order's items, and if none belong to this view no card is made. The card's
    /// GroupNumber comes from the first kept item, and CanMakeAsReady comes from the current
    /// account.
    /// </summary>
    private void HandleWhenOrderCreated(TelviDor.Shared.DTO.OrderedProductDto orderedProductDto)
    {
      IEnumerable<OrderedProductItem> source = this.PrepareItems(orderedProductDto.OrderItems);
      if (!source.Any<OrderedProductItem>())
        return;
      Application.Current.Dispatcher.Invoke(() =>
      {
        lock (this._orderLock)
          this.Orders.Add(new OrderedProduct()
        {
          Created = orderedProductDto.Created,
          OrderId = orderedProductDto.OrderId,
          OrderNumber = orderedProductDto.OrderNumber,
          Total = orderedProductDto.Total,
          OrderItems = new ObservableCollection<OrderedProductItem>(source),
          KitchenComment = orderedProductDto.KitchenComment,
          IsPersonalWorkerOrder = orderedProductDto.IsPersonalWorkerOrder,
          CanMakeAsReady = this._accountStore.CurrentAccount.CanMakeAsReadyOrder,
          OrderType = orderedProductDto.OrderType,
          TableNumber = orderedProductDto.TableNumber,
          GroupNumber = source.First<OrderedProductItem>().GroupNumber
        });
      });
    }

    /// <summary>
    /// Changed items carry signed counts. Positive counts are new items and become one extra card
    /// for the order, while negative counts are removals subtracted from existing cards. Zero
    /// counts match neither filter and are ignored.
    /// </summary>
    private void HandleWhenOrderUpdated(TelviDor.Shared.DTO.OrderedProductDto orderedProductDto)
    {
      IEnumerable<OrderedProductItem> changedItems = this.PrepareItems((IEnumerable<TelviDor.Shared.DTO.OrderedProductItemDto>) orderedProductDto.ChangedOrderItems);
      // This query stays lazy, so Any, the collection constructor and First each rerun
      // PrepareItems and build fresh items. The card's items come from one of those passes.
      IEnumerable<OrderedProductItem> newCreatedOrderItems = changedItems.Where<OrderedProductItem>(x => x.Count > 0.0).Select<OrderedProductItem, OrderedProductItem>(x => x);
      if (newCreatedOrderItems.Any<OrderedProductItem>())
      {
        Application.Current.Dispatcher.Invoke(() =>
        {
          lock (this._orderLock)
            this.Orders.Add(new OrderedProduct()
          {
            Created = orderedProductDto.Created,
            OrderId = orderedProductDto.OrderId,
            OrderNumber = orderedProductDto.OrderNumber,
            Total = orderedProductDto.Total,
            OrderItems = new ObservableCollection<OrderedProductItem>(newCreatedOrderItems),
            KitchenComment = orderedProductDto.KitchenComment,
            IsPersonalWorkerOrder = orderedProductDto.IsPersonalWorkerOrder,
            CanMakeAsReady = this._accountStore.CurrentAccount.CanMakeAsReadyOrder,
            OrderType = orderedProductDto.OrderType,
            TableNumber = orderedProductDto.TableNumber,
            GroupNumber = newCreatedOrderItems.First<OrderedProductItem>().GroupNumber
          });
        });
      }
      // ToList is needed because the loop below lowers each removal's Count and drops finished
      // ones. A lazy query would rebuild untouched items on every lookup and lose that progress.
      List<OrderedProductItem> removedOrderItems = changedItems.Where<OrderedProductItem>(x => x.Count < 0.0).Select<OrderedProductItem, OrderedProductItem>(x => x).ToList<OrderedProductItem>();
      if (!removedOrderItems.Any<OrderedProductItem>())
        return;
      IEnumerable<OrderedProduct> source1 = this.Orders.Where<OrderedProduct>(x => x.OrderId == orderedProductDto.OrderId);
      // Removals are applied to this order's cards from the highest GroupNumber down.
      // OrderByDescending buffers the cards, so removing a card from Orders inside the loop does
      // not break the iteration.
      foreach (OrderedProduct order in source1.OrderByDescending<OrderedProduct, int>(x => x.GroupNumber))
      {
        List<OrderedProductItem> removedItems = new List<OrderedProductItem>();
        Application.Current.Dispatcher.Invoke(() =>
        {
          lock (this._orderLock)
          {
            foreach (OrderedProductItem item in order.OrderItems)
            {
              OrderedProductItem removedOrderItem = removedOrderItems.FirstOrDefault<OrderedProductItem>(x => x.ProductId == item.ProductId);
              if (removedOrderItem == null)
                continue;
              // Example: a removal of -3 for product 5 meets a card holding 1. Since 1 < 3, the
              // removal becomes -2 and the item drops to 0 and is removed. On the next card
              // holding 4, 4 - 2 = 2 remains and the removal entry is finished.
              double removedCount = Math.Abs(removedOrderItem.Count);
              if (item.Count >= removedCount)
              {
                item.Count -= removedCount;
                removedOrderItems.Remove(removedOrderItem);
              }
              else
              {
                removedOrderItem.Count += item.Count;
                item.Count = 0.0;
              }
              if (item.Count <= 0.0)
                removedItems.Add(item);
            }
            // Items are removed after the inner loop because OrderItems cannot change while it is
            // being enumerated. A card left empty is dropped from Orders.
            foreach (OrderedProductItem removedItem in removedItems)
              order.OrderItems.Remove(removedItem);
            if (!order.OrderItems.Any<OrderedProductItem>())
              this.Orders.Remove(order);
          }
        });
      }
    }

    /// <summary>
    /// Marks all items of a card ready, using the personal order API for personal worker orders and
    /// the order API otherwise. Distinct matters because combo expansion gives several view items
    /// the same OrderItemId. The call runs on a worker thread, and only a successful result removes
    /// the card, back on the dispatcher.
    /// </summary>
    private void ExecuteMakeReadyCommand(OrderedProduct order)
    {
      Task.Run<TelviDor.Shared.Responses.Result>(async () =>
      {
        if (!order.IsPersonalWorkerOrder)
          return await this._orderApiService.MakeOrderItemsReadyStatus(order.OrderItems.Select<OrderedProductItem, int>(x => x.OrderItemId).Distinct<int>());
        return await this._personalOrderApiService.MakeOrderItemsReadyStatus(order.OrderItems.Select<OrderedProductItem, int>(x => x.OrderItemId).Distinct<int>());
      }).ContinueWith(t =>
      {
        if (!t.Result.IsSuccess)
          return;
        Application.Current.Dispatcher.Invoke((Action) (() => this.Orders.Remove(order)));
      });
    }

    /// <summary>
    /// Opens the group picker seeded with the current group ids; GroupSelected receives the
    /// outcome.
    /// </summary>
    private void ExecuteSelectProductGroupsCommand()
    {
      this._dialogNavigationService.ShowDialog<SelectProductGroupViewModel, IEnumerable<int>>(this.ProductGroupIds, new Action<ModelDialogParameter<IEnumerable<int>>>(this.GroupSelected));
    }

    /// <summary>
    /// Opens the multi-product picker for the individually selected product ids, wrapping each id
    /// in a Product with only Id set; ProductSelected handles the result.
    /// </summary>
    private void ExecuteSelectProductGroupCommand()
    {
      IEnumerable<Product> list = this.ProductIds.Select<int, Product>(x => new Product()
      {
        Id = x
      });
      this._dialogNavigationService.ShowDialog<SelectMultipleProductsListViewModel, IEnumerable<Product>>(list, new Action<ModelDialogParameter<IEnumerable<Product>>>(this.ProductSelected));
    }

    /// <summary>
    /// Same picker, seeded with the printed product ids used by barcode reprinting;
    /// PrintedProductSelected stores the result.
    /// </summary>
    private void ExecuteSelectNonPrintProductCommand()
    {
      IEnumerable<Product> list = this.PrintedProductIds.Select<int, Product>(x => new Product()
      {
        Id = x
      });
      this._dialogNavigationService.ShowDialog<SelectMultipleProductsListViewModel, IEnumerable<Product>>(list, new Action<ModelDialogParameter<IEnumerable<Product>>>(this.PrintedProductSelected));
    }

    /// <summary>
    /// Opens the combo editor with the saved combos; GeneratedCombobProduct applies the one it
    /// returns.
    /// </summary>
    private void ExecuteGenerateComboProductCommand()
    {
      this._dialogNavigationService.ShowDialog<GenerateComboProductViewModel, IEnumerable<ComboProduct>>(this.ComboProducts, new Action<ModelDialogParameter<IEnumerable<ComboProduct>>>(this.GeneratedCombobProduct));
    }

    /// <summary>
    /// Only the first combo in the dialog result is used. Any saved combo with the same
    /// ComboProductId is removed, and the new one is added back only when it has inner products, so
    /// returning an empty combo deletes it. The list is edited in place on a worker thread, then
    /// written to the setting and saved.
    /// </summary>
    private void GeneratedCombobProduct(ModelDialogParameter<IEnumerable<ComboProduct>> model)
    {
      if (!model.IsSuccess)
        return;
      Task.Run(async () =>
      {
        ComboProduct combo = model.Value.FirstOrDefault<ComboProduct>();
        ComboProduct comboProduct = this._comboProducts.FirstOrDefault<ComboProduct>(x => x.ComboProductId == combo.ComboProductId);
        if (comboProduct != null)
          this._comboProducts.Remove(comboProduct);
        if (!combo.InnerProducts.Any<CountableProduct>())
        {
          ComboProduct toRemove = this._comboProducts.FirstOrDefault<ComboProduct>(x => x.ComboProductId == combo.ComboProductId);
          this._comboProducts.Remove(toRemove);
        }
        else
          this._comboProducts.Add(combo);
        this._applicationSettingService.ApplicationSetting.ComboProducts = this._comboProducts;
        await this._applicationSettingService.UpdateApplicationSetting();
      });
    }

    /// <summary>
    /// Replaces the printed list, reloads orders, then saves the setting, so the setting is written
    /// only after LoadData completes.
    /// </summary>
    private void PrintedProductSelected(ModelDialogParameter<IEnumerable<Product>> model)
    {
      if (!model.IsSuccess)
        return;
      Task.Run(async () =>
      {
        List<int> printedProductsIds = new List<int>(model.Value.Select<Product, int>(z => z.Id));
        this._printedProductIds = printedProductsIds;
        await this.LoadData();
        this._applicationSettingService.ApplicationSetting.PrintedProductIds = printedProductsIds;
        await this._applicationSettingService.UpdateApplicationSetting();
      });
    }

    /// <summary>
    /// Same sequence for individual products. The new list is set before LoadData, so the reload
    /// fetches and filters with the new selection.
    /// </summary>
    private void ProductSelected(ModelDialogParameter<IEnumerable<Product>> model)
    {
      if (!model.IsSuccess)
        return;
      Task.Run(async () =>
      {
        List<int> productIds = new List<int>(model.Value.Select<Product, int>(z => z.Id));
        this._productIds = productIds;
        await this.LoadData();
        this._applicationSettingService.ApplicationSetting.ProductIds = productIds;
        await this._applicationSettingService.UpdateApplicationSetting();
      });
    }

    /// <summary>
    /// Same sequence for product groups; this dialog returns ids directly instead of Product
    /// objects.
    /// </summary>
    private void GroupSelected(ModelDialogParameter<IEnumerable<int>> model)
    {
      if (!model.IsSuccess)
        return;
      Task.Run(async () =>
      {
        List<int> productGroupIds = new List<int>(model.Value);
        this._productGroupIds = productGroupIds;
        await this.LoadData();
        this._applicationSettingService.ApplicationSetting.ProductGroupIds = productGroupIds;
        await this._applicationSettingService.UpdateApplicationSetting();
      });
    }

    /// <summary>
    /// Asks the server for orders in the selected groups and for the product ids joined with the
    /// combo ids, so orders holding a combo are fetched for expansion. Example: products [3, 4] and
    /// combo 9 give the ids [3, 4, 9]. Images load before IntializeData so that PrepareItems can
    /// attach photos.
    /// </summary>
    public async Task LoadData()
    {
      OrderedProductsListViewModelBase productsListViewModelBase = this;
      IEnumerable<TelviDor.Shared.DTO.OrderedProductDto> result = await productsListViewModelBase._orderApiService.GetOrderedProductDtos(productsListViewModelBase.ProductGroupIds, productsListViewModelBase.ProductIds.Concat<int>(productsListViewModelBase.ComboProducts.Select<ComboProduct, int>(z => z.ComboProductId)));
      productsListViewModelBase._productImages = await productsListViewModelBase._productApiService.GetProductImages();
      productsListViewModelBase.IntializeData(result);
    }

    /// <summary>
    /// Rebuilds Orders from scratch on the UI thread. It clears the list, then filters each order's
    /// items and makes one card per GroupNumber. A card's Created time comes from the DTO item
    /// whose OrderItemId matches the group's first kept item, which for combo-expanded items is the
    /// combo line itself. Kept items are copied into a new collection for the card.
    /// </summary>
    public void IntializeData(IEnumerable<TelviDor.Shared.DTO.OrderedProductDto> orders)
    {
      Application.Current.Dispatcher.Invoke(() =>
      {
        OrderedProductsListViewModelBase productsListViewModelBase = this;
        ObservableCollection<OrderedProduct> orders1 = productsListViewModelBase.Orders;
        if (orders1 != null)
          orders1.Clear();
        foreach (TelviDor.Shared.DTO.OrderedProductDto order in orders)
        {
          foreach (IGrouping<int, OrderedProductItem> grouping in this.PrepareItems(order.OrderItems).GroupBy<OrderedProductItem, int>(x => x.GroupNumber))
          {
            OrderedProductItem first = grouping.First<OrderedProductItem>();
            TelviDor.Shared.DTO.OrderedProductItemDto itemDto = order.OrderItems.First<TelviDor.Shared.DTO.OrderedProductItemDto>(x => x.OrderItemId == first.OrderItemId);
            OrderedProduct orderedProduct = new OrderedProduct()
            {
              Created = itemDto.Created,
              OrderId = order.OrderId,
              OrderNumber = order.OrderNumber,
              KitchenComment = order.KitchenComment,
              IsPersonalWorkerOrder = order.IsPersonalWorkerOrder,
              CanMakeAsReady = this._accountStore.CurrentAccount.CanMakeAsReadyOrder,
              OrderType = order.OrderType,
              TableNumber = order.TableNumber,
              GroupNumber = grouping.Key,
              OrderItems = grouping.Select<OrderedProductItem, OrderedProductItem>(x => new OrderedProductItem()
              {
                Count = x.Count,
                ProductId = x.ProductId,
                HasImage = x.HasImage,
                Image = x.Image,
                IsReady = x.IsReady,
                OrderItemId = x.OrderItemId,
                ProductTitle = x.ProductTitle
              }).ToObservableCollection<OrderedProductItem>()
            };
            if (orderedProduct.OrderItems.Any<OrderedProductItem>())
              productsListViewModelBase.Orders.Add(orderedProduct);
          }
        }
      });
    }

    /// <summary>
    /// Filters order items down to what this kitchen view shows. An item is yielded once as itself
    /// when its group or product id is selected. It is also yielded once per inner product when its
    /// product id is a configured combo, so one DTO can produce several view items. The result is
    /// lazy: every enumeration reruns the filter and rebuilds new OrderedProductItem objects. It
    /// reads _productImages, so items matched before LoadData fills it have no image.
    /// </summary>
    protected IEnumerable<OrderedProductItem> PrepareItems(IEnumerable<TelviDor.Shared.DTO.OrderedProductItemDto> orderItems)
    {
      foreach (TelviDor.Shared.DTO.OrderedProductItemDto item in orderItems)
      {
        bool inProductGroups = this._productGroupIds.Any<int>(z =>
        {
          // Items without a group id never match a group, only a product or combo.
          int? productGroupId = item.ProductGroupId;
          return productGroupId.HasValue && z == productGroupId.GetValueOrDefault();
        });
        bool inProducts = this._productIds.Any<int>(z => z == item.ProductId);
        ComboProduct comboProduct = this._comboProducts.FirstOrDefault<ComboProduct>(z => z.ComboProductId == item.ProductId);
        if (inProductGroups || inProducts)
        {
          ProductPhoto productPhoto1 = this._productImages.FirstOrDefault<ProductPhoto>(x => x.ProductId == item.ProductId);
          // The DTO item's image fields are overwritten here, and again for each inner product
          // below, and the new item copies them.
          item.HasImage = productPhoto1 != null;
          item.Image = productPhoto1?.PhotoPath;
          yield return new OrderedProductItem()
          {
            Count = item.Count,
            HasImage = item.HasImage,
            Image = item.Image,
            IsReady = item.State == OrderItemState.Ready,
            OrderItemId = item.OrderItemId,
            ProductId = item.ProductId,
            ProductTitle = item.ProductTitle,
            GroupNumber = item.GroupNumber
          };
        }
        if (comboProduct != null)
        {
          foreach (CountableProduct innerProduct in comboProduct.InnerProducts)
          {
            ProductPhoto productPhoto = this._productImages.FirstOrDefault<ProductPhoto>(x => x.ProductId == innerProduct.Id);
            item.HasImage = productPhoto != null;
            item.Image = productPhoto?.PhotoPath;
            yield return new OrderedProductItem()
            {
              Count = item.Count * innerProduct.Count,
              HasImage = item.HasImage,
              Image = item.Image,
              IsReady = item.State == OrderItemState.Ready,
              OrderItemId = item.OrderItemId,
              ProductId = innerProduct.Id,
              ProductTitle = innerProduct.Title,
              GroupNumber = item.GroupNumber
            };
          }
        }
      }
    }

    /// <summary>
    /// DisposeChild runs first for subclass cleanup, then the handlers are detached. New delegate
    /// instances work for removal because delegates match by target and method.
    /// </summary>
    public override void Dispose()
    {
      this.DisposeChild();
      this._signalRService.OrderCreatedOrUpdatedEvent -= new Action<TelviDor.Shared.DTO.OrderedProductDto>(this.OrderCreatedOrUpdatedEvent);
      this._signalRService.OrderCancelOrCompleteEvent -= new Action<CancelOrCompleteOrderRequest>(this.OrderCancelOrCompleteEvent);
    }

    /// <summary>
    /// Empty hook for subclasses; it runs before the event handlers are detached.
    /// </summary>
    public virtual void DisposeChild()
    {
    }
}
