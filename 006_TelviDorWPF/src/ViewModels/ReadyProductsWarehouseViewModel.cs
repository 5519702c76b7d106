/*
 * Shows the ready-product warehouse as a server-paged list that can be filtered by category and
 * text, sorted, and edited row by row. Every change funnels into Initialize: search text,
 * category, sort, page, page size, a closed dialog, an active-state switch or a deletion.
 * Initialize asks the warehouse API for one page using the current page, page size, category id,
 * search text and sort, then replaces Collection and the pager's item count. The constructor wires
 * the commands and the pager event. It then loads the categories on a background thread, with a
 * leading "All" entry of id 0, before the first load. Row actions either open dialogs through the
 * dialog navigation service or call the API and reload. The returns command swaps the content of
 * the hosting layout view model, and Dispose unhooks the pager event.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Warehouse;
using TelviDor.Shared.Request;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.MessageBox;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.WPF.ViewModels.Common;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.Domain.Entities.Common;
using Microsoft.Win32;

namespace TelviDor.WPF.ViewModels
{
    public class ReadyProductsWarehouseViewModel : ViewModelBase, IHaveContentViewModel
    {
        private readonly IApplicationVisibilityController _applicationVisibilityController;
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IServiceProvider _serviceProvider;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IAccountStore _accountStore;
        private ObservableCollection<ReadyProductWarehouseDto> _collection;
        private string _productString;
        private List<ProductCategory> _categories;
        private ProductCategory _selectedCategory;

        /// <summary>
        /// ExecuteCreateReadyProductReturnCommand writes to this host's ContentViewModel, so the
        /// host must set it before that command runs.
        /// </summary>
        public ApplicationSettingLayoutViewModel ViewModel { get; set; }
        
        public ObservableCollection<ReadyProductWarehouseDto> Collection
        {
            get => _collection;
            set => SetProperty(ref _collection, value);
        }
        
        public string ProductString
        {
            get => _productString;
            set
            {
                // The page is reset to 1 before reloading. Otherwise, sitting on page 5 and typing
                // a name with three matches would request page 5 of a one-page result. The reload
                // runs on the thread pool and is not awaited.
                SetProperty(ref _productString, value);
                PaginationHelper.CurrentPage = 1;
                Task.Run(async () => { await Initialize();});
            }
        }

        public IEnumerable<ProductCategory> Categories => _categories;
        
        public ProductCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                SetProperty(ref _selectedCategory, value);
                OnSelectedCategoryChanged();
            }
        }
        
        /// <summary>
        /// Only Admin workers qualify. The value is read from the current account each time it is
        /// asked for and raises no change notification.
        /// </summary>
        public bool CanRemoveProduct => _accountStore.CurrentAccount.WorkerType == WorkerType.Admin;

        public SortModel SortModel { get; set; }

        public IEnumerable<ItemPerPage> ItemPerPages => ItemPerPage.GetItemPerPages();

        public PaginationHelper PaginationHelper { get; set; } = new PaginationHelper();

        public DelegateCommand NextPage { get; set; }
        public DelegateCommand PreviousPage { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand GenerateExcelCommnd { get; set; }
        public DelegateCommand CreateReadyProduct { get; set; }
        public DelegateCommand<ReadyProductWarehouseDto> UpdateCommand { get; set; }
        public DelegateCommand<SortModel> SortCommand { get; set; }
        public DelegateCommand<ReadyProductWarehouseDto> DeleteCommand { get; set; }
        public DelegateCommand<ReadyProductWarehouseDto> ActivateCommand { get; set; }
        public DelegateCommand<ReadyProductWarehouseDto> DeactivateCommand { get; set; }

        public DelegateCommand CreateReadyProductReturnCommand { get; set; }

        public ReadyProductsWarehouseViewModel(
            IApplicationVisibilityController applicationVisibilityController,
            IWarehouseApiService warehouseApiService,
            ICategoryApiService categoryApiService,
            IServiceProvider serviceProvider,
            IDialogNavigationService dialogNavigationService,
            IAccountStore accountStore)
        {
            // The next and previous commands are enabled according to PaginationHelper.HasNext and
            // HasPrevious, and they re-evaluate whenever those properties raise a change.
            NextPage = new DelegateCommand(ExecuteNextPage)
                .ObservesCanExecute(() => PaginationHelper.HasNext);
            PreviousPage = new DelegateCommand(ExecutePreviousPage)
                .ObservesCanExecute(() => PaginationHelper.HasPrevious);
            SearchCommand = new DelegateCommand(ExecuteSearchCommand);
            SortCommand = new DelegateCommand<SortModel>(ExecuteSortCommand);
            DeleteCommand = new DelegateCommand<ReadyProductWarehouseDto>(async s => await ExecuteDeleteCommand(s));
            UpdateCommand = new DelegateCommand<ReadyProductWarehouseDto>(ExecuteUpdateCommand);
            CreateReadyProductReturnCommand = new DelegateCommand(ExecuteCreateReadyProductReturnCommand);
            ActivateCommand = new DelegateCommand<ReadyProductWarehouseDto>(ExecuteActivateCommand);
            DeactivateCommand = new DelegateCommand<ReadyProductWarehouseDto>(ExecuteDeactivateCommand);
            // A change to items per page reloads the list. Dispose removes this handler again.
            PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;

            _applicationVisibilityController = applicationVisibilityController;
            _warehouseApiService = warehouseApiService;
            _serviceProvider = serviceProvider;
            _dialogNavigationService = dialogNavigationService;
            _accountStore = accountStore;

            Task.Run(async () =>
            {
                // The synthetic "All" entry uses id 0. That is the same id Initialize sends when
                // no category is selected, so choosing "All" and choosing nothing request the same
                // data.
                var categories = new List<ProductCategory>
                    {new ProductCategory {Id = 0, Title = Resources.All}};
                var _ = await categoryApiService.GetCategoriesByIngredient(false, false);
                categories.AddRange(_);
                // Categories is computed from _categories, so the property name is passed
                // explicitly to notify the binding.
                SetProperty(ref _categories, categories, nameof(Categories));
                
                await Initialize();
            });

            CreateReadyProduct = new DelegateCommand(ExecuteCreateReadyProduct);
        }

        /// <summary>
        /// ChangeActiveState is not awaited, so the command returns before the update and the
        /// reload finish.
        /// </summary>
        private void ExecuteDeactivateCommand(ReadyProductWarehouseDto warehouseItem)
        {
            ChangeActiveState(warehouseItem.Id, false);
        }

        private void ExecuteActivateCommand(ReadyProductWarehouseDto warehouseItem)
        {
            ChangeActiveState(warehouseItem.Id, true);
        }

        /// <summary>
        /// The service is called with the row id and the wanted state, and the current page is
        /// reloaded afterwards.
        /// </summary>
        private async Task ChangeActiveState(int id, bool isActive)
        {
            await _warehouseApiService.ChangeWarehouseIsActiveState(new WarehouseStateDto()
            {
                Id = id,
                IsActive = isActive
            });
            
            await Initialize();
        }

        private void ExecuteCreateReadyProductReturnCommand()
        {
            var viewModel = _serviceProvider.GetRequiredService<FoodPointReturnReadyProductViewModel>();
            ViewModel.ContentViewModel = viewModel;
        }
        
        private void ExecuteUpdateCommand(ReadyProductWarehouseDto warehouse)
        {
            // The dialog receives the row as a ReadyProductWarehouse, with the row's Count copied
            // into Remainder. OnDialogClosed then reloads the list.
            var parameter = new ReadyProductWarehouse()
            {
                Id = warehouse.Id,
                Remainder = warehouse.Count,
                ProductId = warehouse.ProductId
            };
            
            _dialogNavigationService.ShowDialog<UpdateReadyProductForWarehouseViewModel, ReadyProductWarehouse>(parameter, OnDialogClosed);
        }

        private async Task ExecuteDeleteCommand(ReadyProductWarehouseDto obj)
        {
            // Answering No cancels, and the API is not called.
            if (System.Windows.MessageBox.Show(Resources.AreYouSureToDeleteTheEntry, Resources.Deleting, 
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Asterisk) == System.Windows.MessageBoxResult.No)
            {
                return;
            }
            
            try
            {
                // Removal is keyed by the row's ProductId and the current worker's id, not by the
                // row Id.
                var result = await _warehouseApiService.DeleteReadyProductFromWarehouse(new RemoveReadyProductFromWarehouseRequest()
                {
                    WorkerId = _accountStore.CurrentAccount.Id,
                    ProductId = obj.ProductId
                });

                // The list is reloaded only when the service reports success. An exception is
                // shown in a message box and the list stays as it was.
                if (result)
                {
                    await Initialize();
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }
        
        private void ExecuteCreateReadyProduct()
        {
            _dialogNavigationService.ShowDialog<CreateReadyProductForWarehouseViewModel, ReadyProductWarehouse>(OnDialogClosed);
        }

        /// <summary>
        /// The list reloads when either dialog closes, whatever the result, by reusing the
        /// page-size handler.
        /// </summary>
        private void OnDialogClosed(ModelDialogParameter<ReadyProductWarehouse> obj)
        {
            PaginationPerPageItemsChanged();
        }

        /// <summary>
        /// Sorting keeps the current page. Until the first sort, SortModel is null and Initialize
        /// sends a null sort.
        /// </summary>
        private void ExecuteSortCommand(SortModel sortModel)
        {
            SortModel = sortModel;
            Task.Run(async () => { await Initialize();});
        }

        private void ExecuteSearchCommand()
        {
            PaginationHelper.CurrentPage = 1;
            Task.Run(async () => { await Initialize();});
        }

        public void PaginationPerPageItemsChanged()
        {
            Task.Run(async () => { await Initialize();});
        }
        
        private async void ExecutePreviousPage()
        {
            // The page changes before the reload, so Initialize requests the new page: going back
            // from page 3 requests page 2.
            PaginationHelper.CurrentPage--;
            await Initialize();
        }

        private async void ExecuteNextPage()
        {
            PaginationHelper.CurrentPage++;
            await Initialize();
        }
        
        private void OnSelectedCategoryChanged()
        {
            // A new category resets to page 1 for the same reason a new search text does.
            PaginationHelper.CurrentPage = 1;
            Task.Run(async () => { await Initialize();});
        }

        public async Task Initialize()
        {
            // A null category maps to 0, the same id as the "All" entry.
            var categoryId = SelectedCategory == default(ProductCategory) ? 0 : SelectedCategory.Id;
            
            // ProductString stays null until the user types. Both it and the optional sort are
            // passed as they are.
            var readyProducts = await _warehouseApiService.GetReadyProductWarehouse(PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, categoryId, ProductString, SortModel?.Sort, false);
            // The total from the response goes to the pager, which drives the enabled state of the
            // next and previous commands.
            PaginationHelper.ItemsCount = readyProducts.ItemsCount;

            // The whole collection is replaced rather than edited in place, so the bound grid sees
            // one change.
            Collection = new ObservableCollection<ReadyProductWarehouseDto>(readyProducts.Items);
        }

        public override void Dispose()
        {
            // Unhooking stops the pager from keeping this view model alive through the event.
            PaginationHelper.ItemsPerPageChanged -= PaginationPerPageItemsChanged;
            base.Dispose();
        }
    }
}
