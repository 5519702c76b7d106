/*
 * Shows a paged list of ingredient and semi-product movements fetched from the call-center income
 * service for a date range. Initialize fetches one page using the date filter and
 * PaginationHelper's current page and page size. It then swaps Collection and the total item count
 * in on the UI thread. It runs once on construction and again whenever SelectedFoodPoint is set.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.ViewModels.Common;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class FoodPointIngredientAndSemiProductMovementsListViewModel : PaginationViewModel<IngredientOrSemiProductMovementResponse>, IHaveContentViewModel
    {
        private readonly ICallCenterFoodPointApiService _callCenterFoodPointApiService;
        private readonly ICallCenterIncomeApiService _callCenterIncomeApiService;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IMagicApiService _magicApiService;

        private ObservableCollection<IngredientOrSemiProductMovementResponse> _movements;
        private FoodPoint _selectedFoodPoint;

        public ApplicationSettingLayoutViewModel ViewModel { get; set; }
        public ObservableCollection<IngredientOrSemiProductMovementResponse> Movements 
        {
            get => _movements;
            set => SetProperty(ref _movements, value);
        }
        public DateTimeFilter DateTimeFilter { get; set; }
        public FoodPoint SelectedFoodPoint 
        {
            get => _selectedFoodPoint;
            set
            {
                SetProperty(ref _selectedFoodPoint, value);
                // Called without awaiting, so the setter returns before the reload finishes.
                Initialize();
            }
        }
        /// <summary>
        /// Read from the provider on every get, not cached.
        /// </summary>
        public bool IsCallCenter => _regEditValueProvider.IsCallCenter;
        public FoodPointIngredientAndSemiProductMovementsListViewModel(IMagicApiService magicApiService, IRegEditValueProvider regEditValueProvider, ICallCenterFoodPointApiService callCenterFoodPointApiService, ICallCenterIncomeApiService callCenterIncomeApiService)
        {
            _magicApiService = magicApiService;
            _regEditValueProvider = regEditValueProvider;
            _callCenterFoodPointApiService = callCenterFoodPointApiService;
            _callCenterIncomeApiService = callCenterIncomeApiService;
            // The default range starts five days back from now; ToDate keeps DateTimeFilter's own
            // default.
            DateTimeFilter = new DateTimeFilter { FromDate = DateTime.Now.AddDays(-5) };

            Task.Run(Initialize);
        }

        protected override async Task Initialize()
        {
            var dto = await _callCenterIncomeApiService.GetFoodPointMovements(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage);

            // Initialize may run on a thread-pool thread (see the constructor), so the bound
            // collection and the count are changed through the dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<IngredientOrSemiProductMovementResponse>(dto.Results);

                PaginationHelper.ItemsCount = dto.Count;
            });
        }
    }
}
