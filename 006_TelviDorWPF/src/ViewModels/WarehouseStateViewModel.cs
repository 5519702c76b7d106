/*
 * Shows a paged, searchable list of combined warehouse stock, filtered by warehouse type. Each
 * load calls GetUnionedWarehouses with the current page, the page size, the selected type (0 when
 * none is selected) and the search string, then sets the item count and replaces Collection on the
 * UI dispatcher. Changing the warehouse type reloads the list. Printing fetches with the last
 * argument true instead of false and passes the returned items to the print service on the
 * dispatcher. Admins working online also get a command that swaps the layout's content to a
 * ready-product creation view.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.ViewModels.Common;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class WarehouseStateViewModel : PaginationViewModel<UnionedWarehousesDto>, IHaveContentViewModel
    {
        private readonly Services.IPrintService _printService;
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Stops a second print while one is running; it is cleared in finally even when the fetch
        /// throws.
        /// </summary>
        private bool _printing;
        private Models.Infrastructure.EnumItem<WarehouseType> _selectedWarehouseType;

        public ApplicationSettingLayoutViewModel ViewModel { get; set; }
        /// <summary>
        /// Computed once in the constructor, so later account or sync-mode changes do not update
        /// it.
        /// </summary>
        public bool ShowCreateReadyProductButton { get; }
        public Prism.Commands.DelegateCommand GenerateExcelCommnd { get; set; }
        public Prism.Commands.DelegateCommand NavigateReadyProductCreationViewCommand { get; set; }
        public Prism.Commands.DelegateCommand PrintCommand { get; set; }
        public IEnumerable<Models.Infrastructure.EnumItem<WarehouseType>> WarehousesType { get; set; }
        public Models.Infrastructure.EnumItem<WarehouseType> SelectedWarehouseType
        {
            get => _selectedWarehouseType;
            // The callback reloads the list only when the new value differs from the stored one.
            set => SetProperty(ref _selectedWarehouseType, value, () =>
            {
                Initialize();
            });
        }
        public WarehouseStateViewModel(
            Services.IPrintService printService,
            Services.IApplicationVisibilityController applicationVisibilityController,
            IWarehouseApiService warehouseApiService,
            IAccountStore accountStore,
            IServiceProvider serviceProvider)
        {
            NavigateReadyProductCreationViewCommand = new DelegateCommand(ExecuteNavigateReadyProductCreationViewCommand);
            PrintCommand = new DelegateCommand(ExecutePrintCommand);
            // Page-size changes are routed to the base class handler.
            PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;

            _printService = printService;
            _warehouseApiService = warehouseApiService;
            _serviceProvider = serviceProvider;

            ShowCreateReadyProductButton =
                accountStore.CurrentAccount.WorkerType == WorkerType.Admin
                && applicationVisibilityController.ApplicationSynchronizationType == SynchronizationType.Online;
            WarehousesType = Extensions.EnumExtensions.GenerateData<WarehouseType>();

            // Not awaited, so the first page arrives after the constructor has returned.
            Initialize();
        }
        private void ExecutePrintCommand()
        {
            if (_printing)
            {
                return;
            }
            _printing = true;
            Task.Run(async () =>
            {
                try
                {
                    // Uses the same page, size, type and search as the on-screen list, differing
                    // only in the last argument.
                    var dto = await _warehouseApiService.GetUnionedWarehouses(PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, SelectedWarehouseType is null ? 0 : SelectedWarehouseType.Type, SearchingString, true);
                    if (dto != null)
                    {
                        // Printing runs on the UI thread, while the fetch stays on the background
                        // task.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _printService.PrintWarehouseState(dto.Items);
                        });
                    }
                }
                finally
                {
                    _printing = false;
                }
            });
        }
        private void ExecuteNavigateReadyProductCreationViewCommand()
        {
            // ViewModel must already be assigned, since the resolved view model is placed in its
            // ContentViewModel.
            var viewModel = _serviceProvider.GetRequiredService<CreateReadyProductFromIngredientsViewModel>();
            ViewModel.ContentViewModel = viewModel;
            // Gives the new view model a reference to this one.
            viewModel.FromNavigateViewModel = this;
        }
        protected override async Task Initialize()
        {
            var warhouseType = SelectedWarehouseType is null ? 0 : SelectedWarehouseType.Type;
            var dto = await _warehouseApiService.GetUnionedWarehouses(PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, warhouseType, SearchingString, false);
            if (dto != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The item count is set before Collection in the same dispatcher call, so the
                    // pager and the rows change together.
                    PaginationHelper.ItemsCount = dto.ItemsCount;
                    Collection = new ObservableCollection<UnionedWarehousesDto>(dto.Items);
                });
            }
        }
    }
}
