/*
 * Lists income history by page, filtered by date range, provider and search text. The constructor
 * starts the first load and the provider load, neither of them awaited. Initialize sends the
 * current filter and page to GetIncomeHistory and replaces the collection on the UI thread. The
 * detail and update commands resolve a view model from the service provider, make it the layout's
 * content and pass it the income id and this list, so it can navigate back. Delete asks for
 * confirmation, then reloads only if the API reports success.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WPF.Common;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services.Reports.Transaction;
using TelviDor.WPF.Utilities;
using TelviDor.WPF.ViewModels.Common;
using Prism.Commands;
using Prism.Navigation;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Services;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.ViewModels
{
    public class WarehouseIncomesListViewModel : ItemsListViewModelBase2<IncomeHistory>, IHaveContentViewModel
    {
        #region dependency injection


        private readonly IIncomeApiService _incomeApiService;
        private readonly IProviderApiService _providerApiService;
        private readonly IServiceProvider _serviceProvider;

        #endregion dependency injection

        #region properties

        /// <summary>
        /// The shared layout whose ContentViewModel is swapped to show detail or edit views. It
        /// must be set before those commands run.
        /// </summary>
        public ApplicationSettingLayoutViewModel ViewModel { get; set ; }

        public DateTimeFilter DateTimeFilter { get; set ; }
        public DelegateCommand<IncomeHistory> DetailCommand { get; set; }

        public List<ProviderDto> Providers { get; set; }

        public ProviderDto SelectedProvider { get; set; }

        #endregion properties

        public WarehouseIncomesListViewModel(IIncomeApiService incomeApiService,
            IProviderApiService providerApiService,
            IServiceProvider serviceProvider) 
        {
            DetailCommand = new DelegateCommand<IncomeHistory>(ExecuteDetailCommand);
            // The filter defaults to the last five days, starting from the moment of construction.
            DateTimeFilter = new DateTimeFilter { FromDate = DateTime.Now.AddDays(-5) };
            // Unsubscribed in Dispose.
            PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;
            _incomeApiService = incomeApiService;
            _providerApiService = providerApiService;
            _serviceProvider = serviceProvider;
            Task.Run(Initialize);
            // If Initialize reads SelectedProvider before this has set it, the null check falls
            // back to provider 0.
            LoadProviders();
        }

        private async Task LoadProviders()
        {
            var providers = await _providerApiService.GetAllProviders();
            Providers = new List<ProviderDto>(providers);
            // An "All" entry is placed first and selected, so the default filter covers every
            // provider.
            Providers.Insert(0, new ProviderDto { ProviderName = Resources.All });
            SelectedProvider = Providers.FirstOrDefault();

            // Both are plain auto-properties, so the change has to be raised here for the
            // bindings.
            OnPropertyChanged(nameof(Providers));
            OnPropertyChanged(nameof(SelectedProvider));
        }

        private void ExecuteDetailCommand(IncomeHistory income)
        {
            var viewModel = _serviceProvider.GetRequiredService<WarehouseIncomeDetailViewModel>();
            ViewModel.ContentViewModel = viewModel;
            // The detail view receives this list so that its back command can restore it.
            viewModel.OnNavigatedTo((income.IncomeId, this));
        }

        public override async Task Initialize()
        {
            var providerId = SelectedProvider == null ? 0 : SelectedProvider.Id;
            var dto = await _incomeApiService.GetIncomeHistory(DateTimeFilter.FromDate,
                                                                 DateTimeFilter.ToDate,
                                                                 PaginationHelper.CurrentPage,
                                                                 PaginationHelper.ItemsPerPage, providerId, SearchingString);
            // A null response leaves the current page and item count unchanged.
            if (dto is null) return;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<IncomeHistory>(dto.Items);
                // The item count is updated together with the page items, so the pager stays
                // consistent with the shown rows.
                PaginationHelper.ItemsCount = dto.ItemsCount;
            });
        }

        public override void ExecuteUpdateCommand(IncomeHistory model)
        {
            var viewModel = _serviceProvider.GetRequiredService<UpdateWarehouseIncomeViewModel>();
            ViewModel.ContentViewModel = viewModel;
            viewModel.OnNavigatedTo((model.IncomeId, this));
        }

        public override async Task ExecuteDeleteCommand(IncomeHistory model)
        {
            if (System.Windows.Forms.MessageBox.Show(Resources.AreYouSureToDeleteTheEntry, Resources.Deleting, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)
                == System.Windows.Forms.DialogResult.No) return;
            // The list reloads only when the API reports that the delete succeeded.
            if (await _incomeApiService.DeleteIncome(model.IncomeId))
            {
                await Initialize();
            }
        }

        public override void Dispose()
        {
            // Detaches from the pagination event attached in the constructor before the base class
            // cleans up.
            PaginationHelper.ItemsPerPageChanged -= PaginationPerPageItemsChanged;
            base.Dispose();
        }
    }
}
