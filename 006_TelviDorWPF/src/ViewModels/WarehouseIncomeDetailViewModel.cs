/*
 * Shows a single warehouse income without editing it. The list view model calls OnNavigatedTo with
 * the income id and itself. The income is then fetched in the background, its items are wrapped as
 * numbered rows, and the title, rows and creation date are assigned on the UI thread.
 * NavigateBackCommand puts the list back as the layout's content and reloads it.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Common;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.State.Accounts;
using Prism.Commands;
using Prism.Navigation;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class WarehouseIncomeDetailViewModel : ViewModelBase, INavigationTarget<(int id, WarehouseIncomesListViewModel viewModel)>
    {
        #region private fields

        private readonly IProductApiService _productApiService;
        private readonly IIncomeApiService _incomeApiService;
        private readonly IIngredientApiSerivce _ingredientApiSerivce;
        private readonly IAccountStore _accounstore;

        /// <summary>
        /// These fields back properties set through SetProperty, so the bound view is notified when
        /// the loaded data arrives.
        /// </summary>
        private ObservableCollection<NumerationModel<IncomeItemViewModel>> _items;
        private DateTime _incomeCreated;
        private string _incomeTitle;

        #endregion

        #region properties

        /// <summary>
        /// The list view model that opened this view, set in OnNavigatedTo. It must be set before
        /// NavigateBackCommand runs, because the command dereferences it.
        /// </summary>
        public WarehouseIncomesListViewModel FromNavigateViewModel
        {
            get; set;
        }

        public ObservableCollection<NumerationModel<IncomeItemViewModel>> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public DateTime IncomeCreated
        {
            get => _incomeCreated;
            set => SetProperty(ref _incomeCreated, value);
        }

        public string IncomeTitle
        {
            get => _incomeTitle;
            set => SetProperty(ref _incomeTitle, value);
        }

        public int IncomeId
        {
            get; private set;
        }

        public int WorkerId => _accounstore.CurrentAccount.Id;

        public DelegateCommand NavigateBackCommand
        {
            get; set;
        }

        #endregion properties

        public WarehouseIncomeDetailViewModel(
            IProductApiService productApiService,
            IIncomeApiService incomeApiService,
            IIngredientApiSerivce ingredientApiSerivce,
            IAccountStore accounstore)
        {
            _productApiService = productApiService;
            _incomeApiService = incomeApiService;
            _ingredientApiSerivce = ingredientApiSerivce;
            _accounstore = accounstore;
            // A placeholder until the loaded income's creation date replaces it.
            IncomeCreated = DateTime.Now;
            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);
        }

        private void ExecuteNavigateBackCommand()
        {
            // Restores the list as the shared layout's content and reloads it on the thread pool
            // without waiting.
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }

        public void OnNavigatedTo((int id, WarehouseIncomesListViewModel viewModel) item)
        {
            FromNavigateViewModel = item.viewModel;
            IncomeId = item.id;
            // The continuation runs only when the fetch completes, so a failed fetch leaves the
            // view unchanged. The rows are built off the UI thread, and only the assignments go
            // through the dispatcher.
            Task.Run(async () => await _incomeApiService.GetIncome(IncomeId))
                 .ContinueWith(t =>
                 {
                     var incomeViewModelCollection = IncomeItemViewModel.BuildIn(t.Result.IncomeItems);
                     var numerationCollection = NumerationModel<IncomeItemViewModel>.Build(incomeViewModelCollection);
                     Application.Current.Dispatcher.Invoke(() =>
                     {
                         IncomeTitle = t.Result.Title;
                         Items = new System.Collections.ObjectModel.ObservableCollection<NumerationModel<IncomeItemViewModel>>(numerationCollection);
                         IncomeCreated = t.Result.Created;
                     });
                 }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }
    }
}
