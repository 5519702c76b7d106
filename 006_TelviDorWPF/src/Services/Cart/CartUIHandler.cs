/*
 * Drives the interactive side of cart edits. Before the cart operation service adds, removes or
 * changes quantities, it shows dialogs for modifiers, marking labels, quantities, totals and
 * cancel reasons, and it applies settings-driven checks. Bool-returning methods give false when a
 * dialog is dismissed or a check fails, and in that case they make no service call. Adding runs
 * the modifier choice first, then the label scan with a duplicate check, then stock clamping.
 * Removals and reductions go through the cancel-reason step, which opens only when needed.
 * Barcodes are split into weighted codes sent straight to the service and ordinary codes that take
 * the full add path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Localization;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.ViewModels;
using TelviDor.WPF.ViewModels.Modifier;
using TelviDor.Shared.DTO.Modifier;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.Services.Cart;

public class CartUIHandler : ICartUIHandler
{
    private readonly ICartOperationService _cartOperationService;
    private readonly IDialogNavigationService _dialogService;
    private readonly ProductCategoryStore _productCategoryStore;
    private readonly CancelReasonsStore _cancelReasonsStore;
    private readonly GlobalApplicationSettingStore _globalSettings;

    public CartUIHandler(
        ICartOperationService cartOperationService,
        IDialogNavigationService dialogService,
        ProductCategoryStore productCategoryStore,
        CancelReasonsStore cancelReasonsStore,
        GlobalApplicationSettingStore globalSettings)
    {
        _cartOperationService = cartOperationService;
        _dialogService = dialogService;
        _productCategoryStore = productCategoryStore;
        _cancelReasonsStore = cancelReasonsStore;
        _globalSettings = globalSettings;
    }

    public async Task<bool> AddProductAsync(
        CartStoreBase cart,
        IMenuProduct menuProduct,
        int guestIdentity,
        bool isTakeAway,
        decimal price,
        decimal count = 1,
        bool canAddNewOrderItem = true)
    {
        // When no new order item may be created, the product can only fill an existing container
        // with the same guest, take-away flag and price. Exactly one unit is added, whatever count
        // was requested.
        if (!canAddNewOrderItem)
        {
            return await AddToExistingContainerAsync(cart, menuProduct, guestIdentity, isTakeAway, price, count);
        }

        string label = null;
        IEnumerable<OrderItemModifierInputDto> selectedModifiers = null;

        // Modifiers are chosen before the label scan, so cancelling the modifier dialog returns
        // before any scan is requested. The dialog's total modifier price is discarded here.
        if (menuProduct.HasModifiers)
        {
            var (confirmed, modifiers, _) = await RequestModifiersAsync(menuProduct, count);
            if (!confirmed) return false;
            selectedModifiers = modifiers;
        }

        if (_globalSettings.IsLabelScanRequired(menuProduct.UseLabel, menuProduct.Icps))
        {
            var (confirmed, scannedLabel) = await RequestLabelForAddAsync(menuProduct);
            if (!confirmed) return false;
            label = scannedLabel;

            // A label already present for this product, guest and take-away flag rejects the add,
            // so one marking cannot appear twice in that scope.
            if (cart.GetOrderItemByLabelValue(new ProductViewModel(menuProduct), guestIdentity, isTakeAway, label) != null)
                return false;
        }

        // With remainder tracking, stock of zero or less rejects the add, and a larger request is
        // clamped. For example, asking for 5 with 3 available adds 3.
        if (menuProduct.UseRemainder)
        {
            var available = menuProduct.Remainder.Value;
            if (available <= 0) return false;
            if (count > available) count = available;
        }

        var result = _cartOperationService.AddProduct(
            cart, menuProduct, guestIdentity, isTakeAway, price, count, label, selectedModifiers);

        // A null result from the service counts as failure.
        return result != null;
    }

    private async Task<bool> AddToExistingContainerAsync(
        CartStoreBase cart,
        IMenuProduct menuProduct,
        int guestIdentity,
        bool isTakeAway,
        decimal price,
        decimal count)
    {
        var container = FindAvailableContainer(cart, menuProduct.Id, guestIdentity, isTakeAway, price);
        if (container == null) return false;

        return await AddProductToContainerAsync(cart, container, menuProduct);
    }

    private CartOrderItemContainer FindAvailableContainer(
        CartStoreBase cart,
        int productId,
        int guestIdentity,
        bool isTakeAway,
        decimal price)
    {
        // Only groups for this guest and take-away flag are searched. The method returns the first
        // container of the product at the same price whose count is below its original count, such
        // as count 2 of original 3. It returns null when none match.
        return cart.Collection
            .Where(g => g.GuestIdentity == guestIdentity && g.IsTakeAway == isTakeAway)
            .SelectMany(g => g.CartOrderItems)
            .FirstOrDefault(c => c.Product.Id == productId && c.Price == price && c.Count < c.OriginalCount);
    }

    /// <summary>
    /// Adds exactly one unit using the container's guest, take-away flag, price and modifiers, so
    /// the new unit matches the container. The label rule is read from the container's product,
    /// while the scan dialog shows menuProduct's barcode and title.
    /// </summary>
    public async Task<bool> AddProductToContainerAsync(
        CartStoreBase cart,
        CartOrderItemContainer container,
        IMenuProduct menuProduct)
    {
        string label = null;

        if (_globalSettings.IsLabelScanRequired(container.Product.UseLabel, container.Product.Icps))
        {
            var (confirmed, scannedLabel) = await RequestLabelForAddAsync(menuProduct);
            if (!confirmed) return false;
            label = scannedLabel;

            if (cart.GetOrderItemByLabelValue(container.Product, container.GuestIdentity, container.IsTakeAway, label) != null)
                return false;
        }

        decimal count = 1;
        // With the count fixed at 1, stock of zero or less rejects the add, and fractional stock
        // such as 0.4 lowers the count to 0.4.
        if (menuProduct.UseRemainder)
        {
            var available = menuProduct.Remainder.Value;
            if (available <= 0) return false;
            if (count > available) count = available;
        }

        // The container's modifiers are copied as input DTOs so the new unit carries the same
        // selection. A container without modifiers passes null.
        var modifiers = container.Modifiers?.Select(m => m.ToInputDto()).ToList();

        var result = _cartOperationService.AddProduct(
            cart, menuProduct, container.GuestIdentity, container.IsTakeAway,
            container.Price, count, label, modifiers);

        return result != null;
    }

    public async Task<bool> RemoveProductAsync(
        CartStoreBase cart,
        CartOrderItemContainer container,
        IMenuProduct menuProduct,
        int currentGroupNumber,
        bool canWorkerRemove)
    {
        string label = null;
        decimal count = 1;

        // A label is demanded only when every unit in the container is labelled, such as 3 labels
        // for a count of 3, and deferred scanning is not allowed. Otherwise the unit is removed
        // with a null label.
        if (container.Product.UseLabel && container.LabelsCount == container.Count
            && !_globalSettings.IsMandatoryMarkingScanDeferredAllowed)
        {
            var (confirmed, scannedLabel) = await RequestLabelForRemoveAsync(menuProduct);
            if (!confirmed) return false;
            label = scannedLabel;

            // Unlike adding, the scanned label must already exist in the cart. A miss shows a
            // message and aborts the removal.
            if (cart.GetOrderItemByLabelValue(container.Product, container.GuestIdentity, container.IsTakeAway, label) == null)
            {
                MessageBox.Show(OrderStrings.ProductWithThisMarkingCouldNotBeFound);
                return false;
            }
        }

        // Removal is always one unit, and the cancel-reason step can still abort it before the
        // service is called.
        var cancelResult = await RequestCancelReasonIfNeededAsync(cart, container, menuProduct, count);
        if (cancelResult.Cancelled) return false;

        _cartOperationService.RemoveProduct(
            cart, container, menuProduct, count, label, canWorkerRemove, currentGroupNumber,
            cancelResult.ReasonId, cancelResult.Comment, cancelResult.WithWriteOff);

        return true;
    }

    public async Task<bool> ChangeQuantityViaCalcAsync(
        CartStoreBase cart,
        CartOrderItemContainer container,
        IMenuProduct menuProduct,
        int currentGroupNumber,
        bool canWorkerRemove,
        Domain.Enumerations.CartVersion cartVersion)
    {
        // Labelled products are rejected outright for typed quantity changes.
        if (container.Product.UseLabel) return false;

        // Input is limited to integers when piece sale by weight is prohibited and the product is
        // not catch-weight.
        bool onlyIntegerAllowed = _globalSettings.IsPieceSaleByWeightProhibited &&
                                  !_productCategoryStore.IsProductCatchWeight(container.Product.Id);

        var param = new QuantityItemCalcParam
        {
            Title = OrderStrings.SettingTheCount,
            CalcCountOperation = CalcCountOperation.Equal,
            ShowMinusPlusButton = cartVersion == Domain.Enumerations.CartVersion.OldCart,
            OnlyIntegerValueAllowed = onlyIntegerAllowed,
            CurrentProduct = menuProduct,
            Cart = cart,
            GroupNumber = container.GroupNumber,
            GuestNumber = container.GuestIdentity,
            IsTakeAway = container.IsTakeAway
        };

        var result = await _dialogService.ShowDialogAsync<QuantityCalcViewModel, QuantityItemCalcParam>(param);
        // A dismissed dialog or a value of zero or less changes nothing. The operation the dialog
        // returns, which may differ from Equal, is passed on.
        if (!result.IsSuccess || result.Value.InputValue <= 0) return false;

        return await ApplyQuantityChangeAsync(cart, container, menuProduct,
            result.Value.InputValue, result.Value.CalcCountOperation,
            currentGroupNumber, canWorkerRemove);
    }

    public async Task<bool> ChangeTotalViaCalcAsync(
        CartStoreBase cart,
        CartOrderItemContainer container,
        IMenuProduct menuProduct,
        int currentGroupNumber,
        bool canWorkerRemove,
        Domain.Enumerations.CartVersion cartVersion)
    {
        // A zero-priced or labelled product cannot be set by total. When piece sale by weight is
        // prohibited, only catch-weight products may be set this way; unlike the quantity path,
        // this check rejects the change instead of restricting input.
        if (container.Product.Price == 0 || container.Product.UseLabel) return false;
        if (_globalSettings.IsPieceSaleByWeightProhibited &&
            !_productCategoryStore.IsProductCatchWeight(container.Product.Id))
            return false;

        var param = new ItemTotalCalcParam
        {
            Title = OrderStrings.SettingThePrice,
            CalcCountOperation = CalcCountOperation.Equal,
            ShowMinusPlusButton = cartVersion == Domain.Enumerations.CartVersion.OldCart,
            Cart = cart,
            CurrentProduct = menuProduct,
            GroupNumber = container.GroupNumber,
            GuestNumber = container.GuestIdentity,
            IsTakeAway = container.IsTakeAway
        };

        var result = await _dialogService.ShowDialogAsync<ItemTotalCalcViewModel, ItemTotalCalcParam>(param);
        if (!result.IsSuccess || result.Value.InputValue <= 0) return false;

        return await ApplyQuantityChangeAsync(cart, container, menuProduct,
            result.Value.InputValue, result.Value.CalcCountOperation,
            currentGroupNumber, canWorkerRemove);
    }

    public void EditProductComment(CartOrderItemContainer container)
    {
        // The comment is written back only when the dialog succeeds, so cancelling keeps the old
        // comment.
        _dialogService.ShowDialog<WriteCommentViewModel, string>(container.Comment, c =>
        {
            if (c.IsSuccess)
                container.Comment = c.Value;
        });
    }

    public async Task HandleBarcodeAsync(CartStoreBase cart, string barcode, int guestIdentity, bool isTakeAway)
    {
        if (string.IsNullOrWhiteSpace(barcode)) return;

        // A 13-character code starting with 20 or 29 is treated as a weighted label. The five
        // characters from index 7 hold thousandths, so "2012345012504" yields "01250", which gives
        // 1.25. No modifier, label or stock dialog is shown, and the service result is not
        // checked.
        if (barcode.StartsWith("20") || barcode.StartsWith("29"))
        {
            if (barcode.Length == 13)
            {
                if (_productCategoryStore.TryFindProductByPrinterId(barcode, out var product))
                {
                    var count = (decimal)int.Parse(barcode.Substring(7, 5)) / 1000;
                    _cartOperationService.AddProduct(cart, product, guestIdentity, isTakeAway, product.Price, count, null, null);
                }
                // Any 13-character 20 or 29 code returns here even when no product matches, so it
                // never falls through to the plain barcode lookup. Other lengths do fall through.
                return;
            }
        }

        if (_productCategoryStore.TryFindProductByBarCode(barcode, out var found))
        {
            // Ordinary barcodes take the full add path on a clone of the found product, with count
            // 1 at the product's own price.
            await AddProductAsync(cart, found.Clone(), guestIdentity, isTakeAway, found.Price, 1, true);
        }
    }

    /// <summary>
    /// Returns confirmed as false with null modifiers when the dialog is dismissed. The remainder
    /// lookup is handed to the dialog as a delegate.
    /// </summary>
    private async Task<(bool confirmed, IEnumerable<OrderItemModifierInputDto> modifiers, decimal totalModifiersPrice)>
        RequestModifiersAsync(IMenuProduct menuProduct, decimal count)
    {
        var param = new ModifierSelectionParam
        {
            Product = menuProduct,
            ModifierGroups = menuProduct.ModifierGroups,
            ProductCount = count,
            GetRemainder = _productCategoryStore.GetRemainder
        };

        var result = await _dialogService.ShowDialogAsync<ModifierSelectionViewModel, ModifierSelectionParam>(param);
        if (!result.IsSuccess) return (false, null, 0);

        return (true, result.Value.SelectedModifiers, result.Value.TotalModifiersPrice);
    }

    private async Task<(bool confirmed, string label)> RequestLabelForAddAsync(IMenuProduct menuProduct)
    {
        var param = AssignLabelToOrderItemsViewModelParam.WhenAddNewItem(
            menuProduct.BarCode, menuProduct.Id, menuProduct.Title);

        var result = await _dialogService.ShowDialogAsync<AssignLabelToOrderItemsViewModel, AssignLabelToOrderItemsViewModelParam>(param);
        if (!result.IsSuccess) return (false, null);
        return (true, result.Value.LabelValueResult);
    }

    private async Task<(bool confirmed, string label)> RequestLabelForRemoveAsync(IMenuProduct menuProduct)
    {
        var param = AssignLabelToOrderItemsViewModelParam.WhenRemoveItem(
            menuProduct.BarCode, menuProduct.Id, menuProduct.Title);

        var result = await _dialogService.ShowDialogAsync<AssignLabelToOrderItemsViewModel, AssignLabelToOrderItemsViewModelParam>(param);
        if (!result.IsSuccess) return (false, null);
        return (true, result.Value.LabelValueResult);
    }

    /// <summary>
    /// Asks for a reason only when the service reports removing more than was ordered and the store
    /// requires the modal; otherwise it returns the empty default. Dismissing the modal or picking
    /// no reason yields Cancelled, which every caller treats as an abort.
    /// </summary>
    private async Task<CancelReasonResult> RequestCancelReasonIfNeededAsync(
        CartStoreBase cart,
        CartOrderItemContainer container,
        IMenuProduct menuProduct,
        decimal qtyToRemove)
    {
        if (!_cartOperationService.RemovingMoreThanOrdered(cart, container, qtyToRemove))
            return CancelReasonResult.NotNeeded();

        if (!_cancelReasonsStore.ShouldOpenModal())
            return CancelReasonResult.NotNeeded();

        var param = new SelectCancelReasonModalViewModelParam
        {
            QtyToRemove = qtyToRemove,
            ProductName = menuProduct.Title
        };

        var result = await _dialogService.ShowDialogAsync<SelectCancelReasonModalViewModel, SelectCancelReasonModalViewModelParam>(param);

        if (!result.IsSuccess || result.Value?.SelectedReason == null)
            return CancelReasonResult.UserCancelled();

        return CancelReasonResult.WithReason(
            result.Value.SelectedReason.Id,
            result.Value.Comment,
            result.Value.SelectedReason.WithWriteOff);
    }

    private async Task<bool> ApplyQuantityChangeAsync(
        CartStoreBase cart,
        CartOrderItemContainer container,
        IMenuProduct menuProduct,
        decimal inputValue,
        CalcCountOperation operation,
        int currentGroupNumber,
        bool canWorkerRemove)
    {
        // Works out the quantity being removed. Minus removes the input, and Equal below the
        // current count removes the difference, so count 5 set to 2 removes 3. Any other case
        // removes nothing, so no reason is asked for.
        decimal qtyToRemove = 0;
        var currentCount = container.Count;

        if (operation == CalcCountOperation.Minus)
            qtyToRemove = inputValue;
        else if (operation == CalcCountOperation.Equal && inputValue < currentCount)
            qtyToRemove = currentCount - inputValue;

        int? cancelReasonId = null;
        string comment = null;
        bool withWriteOff = false;

        if (qtyToRemove > 0)
        {
            var cancelResult = await RequestCancelReasonIfNeededAsync(cart, container, menuProduct, qtyToRemove);
            if (cancelResult.Cancelled) return false;
            cancelReasonId = cancelResult.ReasonId;
            comment = cancelResult.Comment;
            withWriteOff = cancelResult.WithWriteOff;
        }

        // The raw input and operation are passed on unchanged, and the service applies the change.
        _cartOperationService.HandleQuantityChange(
            cart, container, menuProduct, inputValue, operation,
            canWorkerRemove, currentGroupNumber, cancelReasonId, comment, withWriteOff);

        return true;
    }

    /// <summary>
    /// The default value has Cancelled false and no reason, so NotNeeded differs from a reason
    /// result only in the reason fields.
    /// </summary>
    private struct CancelReasonResult
    {
        public bool Cancelled { get; private set; }
        public int? ReasonId { get; private set; }
        public string Comment { get; private set; }
        public bool WithWriteOff { get; private set; }

        public static CancelReasonResult NotNeeded() => default;
        public static CancelReasonResult UserCancelled() => new CancelReasonResult { Cancelled = true };
        public static CancelReasonResult WithReason(int reasonId, string comment, bool withWriteOff) =>
            new CancelReasonResult { ReasonId = reasonId, Comment = comment, WithWriteOff = withWriteOff };
    }
}
