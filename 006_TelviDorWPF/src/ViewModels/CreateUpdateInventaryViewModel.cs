/*
 * Runs a modal dialog for creating or editing an inventory count, with an InventoryStore holding
 * the rows, their filtering and the DTO built on confirm. Opening with a nonzero id fetches that
 * inventory in the background and swaps in a new store on the UI thread; otherwise the store the
 * view model started with is kept. The load command adds current warehouse remainders to the
 * store, and the search text filters it on each change. Confirm sends the store's DTO to Update or
 * Create and closes the dialog only on success. Dispose unsubscribes whichever store is current at
 * that point.
 */
namespace TelviDor.WPF.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Media;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Ink;
    using TelviDor.API.Interfaces;
    using TelviDor.Domain.Entities.DTO;
    using TelviDor.Shared.DTO;
    using TelviDor.WPF.Models.ViewModels;
    using TelviDor.WPF.State.Accounts;
    using TelviDor.WPF.Stores;
    using Notification.Wpf;
    using Prism.Commands;

    public class CreateUpdateInventaryViewModel : ItemDialogViewModelBase<int>
    {
        private readonly IAccountStore _accountStore;
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IInventoryWriteoffApiService _inventoryWriteoffApiService;

        private bool _ingredientsLoading;
        private string _searchingString;

        /// <summary>
        /// Reads through whatever InventoryStore is current, so replacing the store requires
        /// raising change notifications for both InventoryStore and Inventories, as OnDialogOpen
        /// does.
        /// </summary>
        public IEnumerable<Models.Infrastructure.NumerationModel<Models.ViewModels.InventoryWriteoffIngredientViewModel>> Inventories => InventoryStore.Inventories;
        /// <summary>
        /// Starts as an empty store for a new inventory; OnDialogOpen replaces the whole instance
        /// when editing an existing one.
        /// </summary>
        public InventoryStore InventoryStore { get; set; } = new InventoryStore();
        public DelegateCommand<Models.Infrastructure.NumerationModel<Models.ViewModels.InventoryWriteoffIngredientViewModel>> DeleteCommand { get; set; }
        public DelegateCommand LoadIngredientsCommand { get; set; }
        public DelegateCommand StartInverteryCommand { get; set; }
        public double Width { get; set; } = 600;
        public double Height { get; set; } = 600;

        public bool IngredientsLoading
        {
            get => _ingredientsLoading;
            set => SetProperty(ref _ingredientsLoading, value, () => OnPropertyChanged(nameof(IngredientsLoading)));
        }

        public string SearchingString
        {
            get => _searchingString;
            // The callback runs when the value actually changes, so each edit of the search text
            // refilters the store immediately.
            set => SetProperty(ref _searchingString, value, OnSearchingStringValueChanged);
        }

        public CreateUpdateInventaryViewModel(
            ModalNavigationStore storeBase,
            HeigthWidthStore heigthWidthStore,
            IAccountStore accountStore,
            IWarehouseApiService warehouseApiService,
            IInventoryWriteoffApiService inventoryWriteoffApiService) : base(storeBase)
        {
            _accountStore = accountStore;
            _warehouseApiService = warehouseApiService;
            _inventoryWriteoffApiService = inventoryWriteoffApiService;

            DeleteCommand = new DelegateCommand<Models.Infrastructure.NumerationModel<Models.ViewModels.InventoryWriteoffIngredientViewModel>>(ExecuteDeleteCommand);
            // Besides the CanLoadIngredients condition, ExecuteLoadIngredientsCommand checks
            // IngredientsLoading itself, so a second call during a load returns at once.
            LoadIngredientsCommand = new DelegateCommand(ExecuteLoadIngredientsCommand).ObservesCanExecute(() => CanLoadIngredients);
            // Fills most of the available width. For example, ActualWidth 1400 and
            // OneSeventhOfHalfWidth 100 give 1400 - 50 = 1350.
            Width = heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth/2;
            Height = heigthWidthStore.LayoutContentHeigth;
            // Uses the CreatedAt of the initial store; OnDialogOpen rebuilds the title after
            // loading a saved inventory.
            Title = $"{Properties.Resources.Inventory} {InventoryStore.CreatedAt:dd.MM.yyyy HH:mm}";
        }

        public override async Task ExecuteConfirmCommand()
        {
            // Confirm quietly does nothing when there are no rows or when any row's ActualCount is
            // negative; a single row at -1 blocks saving without a message.
            if (!Inventories.Any() ||
                Inventories.Any(x => x.Entity.ActualCount.CurrentValue < 0))
            {
                return;
            }

            var dto = InventoryStore.CreateInventoryDto();
            // The worker on the DTO is always the signed-in account, whether creating or updating.
            dto.WorkerId = _accountStore.CurrentAccount.Id;

            Shared.Responses.Result result = null;
            // A positive store Id marks a previously saved inventory and selects Update; zero or
            // negative goes to Create.
            if (InventoryStore.Id > 0)
            {
                result = await _inventoryWriteoffApiService.Update(dto);
            }
            else
            {
                result = await _inventoryWriteoffApiService.Create(dto);
            }

            if (result.IsSuccess)
            {
                // On failure the dialog stays open with no message shown.
                CloseDialogOnSuccess(1);
            }
        }

        private void ExecuteLoadIngredientsCommand()
        {
            if (IngredientsLoading)
            {
                return;
            }

            IngredientsLoading = true;
            // The fetch runs off the UI thread, and the store update and flag reset are marshalled
            // back through the dispatcher. The finally block clears IngredientsLoading even when
            // the fetch throws, so the command becomes usable again.
            Task.Run(async () =>
            {
                try
                {
                    var ingredients = await _warehouseApiService.GetWarehouseCurrentRemainder();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        InventoryStore.AddIngredients(ingredients);
                    });
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        IngredientsLoading = false;
                    });
                }
            });
        }

        private void ExecuteDeleteCommand(Models.Infrastructure.NumerationModel<Models.ViewModels.InventoryWriteoffIngredientViewModel> inventoryWriteoffIngredientViewModel)
        {
            InventoryStore.Delete(inventoryWriteoffIngredientViewModel);
        }

        /// <summary>
        /// An id of 0 leaves the initial store in place; a faulted task or null result also leaves
        /// it unchanged.
        /// </summary>
        public override void OnDialogOpen(int id)
        {
            if (id != 0)
            {
                Task.Run(async () =>
                {
                    return await _inventoryWriteoffApiService.GetInventory(id);
                }).ContinueWith(data =>
                {
                    if (data.IsFaulted || data.Result == null)
                    {
                        return;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Replacing the store also replaces the title, which was built from the
                        // initial store's CreatedAt.
                        InventoryStore = new InventoryStore(data.Result);
                        Title = $"{Properties.Resources.Inventory} {InventoryStore.CreatedAt:dd.MM.yyyy HH:mm}";
                        OnPropertyChanged(nameof(InventoryStore));
                        OnPropertyChanged(nameof(Inventories));
                    });
                });
            }
        }

        private void OnSearchingStringValueChanged()
        {
            InventoryStore.Filter(SearchingString);
        }

        public override void Dispose()
        {
            InventoryStore.Unsubscribe();
        }

        public bool CanLoadIngredients => !IngredientsLoading;
    }
}
