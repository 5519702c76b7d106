/*
 * Loads a paged list of ready-product movements and exposes paging, search and per-row commands to
 * derived classes. Every reload goes through Initialize, which works out the point ids, calls the
 * movement API and updates the total count in PaginationHelper. It then hands the result to
 * OnMovementsLoaded for the derived class to display. Changing the food point, the page, the page
 * size or searching all restart the load, and paging resets to page 1 where the result set
 * changes.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.WPF.Models.Infrastructure;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class ReadyProductMovementBaseViewModel : ViewModelBase
    {
        private ObservableCollection<MovementResponse> _movements;
        private readonly IMovementApiService _movementApiService;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IMagicApiService _magicApiService;
        private readonly IFoodPointApiService _foodPointApiService;
        private FoodPoint _selectedFoodPoint;

        public ObservableCollection<MovementResponse> Movements
        {
            get => _movements;
            set => SetProperty(ref _movements, value);
        }
        public DateTimeFilter DateTimeFilter { get; set; }
        public IEnumerable<ItemPerPage> ItemPerPages { get; }
        public PaginationHelper PaginationHelper { get; set; } = new PaginationHelper();
        public DelegateCommand NextPage { get; set; }
        public DelegateCommand PreviousPage { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand<MovementResponse> UpdateCommand { get; set; }
        public DelegateCommand<MovementResponse> DeleteCommand { get; set; }
        public DelegateCommand<MovementResponse> DetailCommand { get; set; }
        public FoodPoint SelectedFoodPoint
        {
            get => _selectedFoodPoint;
            set
            {
                SetProperty(ref _selectedFoodPoint, value);
                // A new point filter changes the result set, so paging restarts at page 1 before
                // reloading; the returned task is not awaited.
                PaginationHelper.CurrentPage = 1;
                Initialize();
            }
        }
        public bool IsCallCenter => _regEditValueProvider.IsCallCenter;

        public ReadyProductMovementBaseViewModel(IMovementApiService movementApiService,
            IRegEditValueProvider regEditValueProvider,
            IMagicApiService magicApiService,
            IFoodPointApiService foodPointApiService)
        {
            // The default date range starts five days before the moment of construction.
            DateTimeFilter = new DateTimeFilter { FromDate = DateTime.Now.AddDays(-5) };
            NextPage = new DelegateCommand(ExecuteNextPage).ObservesCanExecute(() => PaginationHelper.HasNext);
            PreviousPage = new DelegateCommand(ExecutePreviousPage).ObservesCanExecute(() => PaginationHelper.HasPrevious);
            UpdateCommand = new DelegateCommand<MovementResponse>(ExecuteUpdateCommand);
            // The async lambda lets the overridable delete return a Task while the command stays a
            // plain DelegateCommand.
            DeleteCommand = new DelegateCommand<MovementResponse>(async m => await ExecuteDeleteCommand(m));
            DetailCommand = new DelegateCommand<MovementResponse>(ExecuteDetailCommand);
            SearchCommand = new DelegateCommand(ExecuteSearchCommand);
            ItemPerPages = ItemPerPage.GetItemPerPages();
            PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;
            _movementApiService = movementApiService;
            _regEditValueProvider = regEditValueProvider;
            _magicApiService = magicApiService;
            _foodPointApiService = foodPointApiService;
            // Runs after all services are assigned, because Initialize uses them; it runs on the
            // thread pool so the constructor returns at once.
            Task.Run(Initialize);
        }

        protected virtual Task ExecuteDeleteCommand(MovementResponse movement)
        {
            return Task.CompletedTask;
        }
        protected virtual void ExecuteDetailCommand(MovementResponse movement)
        {
        }
        protected virtual void ExecuteUpdateCommand(MovementResponse movement)
        {
        }
        private void ExecuteSearchCommand()
        {
            PaginationHelper.CurrentPage = 1;
            Task.Run(async () => await Initialize());
        }
        private async void ExecutePreviousPage()
        {
            // The command is enabled only while HasPrevious is true, so the page does not drop
            // below the first.
            PaginationHelper.CurrentPage--;
            await Initialize();
        }
        private async void ExecuteNextPage()
        {
            PaginationHelper.CurrentPage++;
            await Initialize();
        }
        private void PaginationPerPageItemsChanged()
        {
            Task.Run(async () => await Initialize());
        }

        /// <summary>
        /// Outside call-center mode the caller's own point is resolved by matching its activation
        /// key; if no point matches, the method returns without loading or changing the count. In
        /// call-center mode pointId stays 0. selectedFoodPointId is 0 when no point is selected.
        /// </summary>
        public async Task Initialize()
        {
            var pointId = 0;
            var selectedFoodPointId = SelectedFoodPoint == null ? 0 : SelectedFoodPoint.Id;
            CallCenterApiParent<IEnumerable<MovementResponse>> model;

            if (!IsCallCenter)
            {
                var mainKey = await _magicApiService.GetMainActivationKey();
                var foodPoints = await _foodPointApiService.GetFoodPoints();
                var foodPoint = foodPoints.FirstOrDefault(x => x.ActivationKey == mainKey);
                if (foodPoint == null)
                {
                    return;
                }
                pointId = foodPoint.Id;
            }

            model = await _movementApiService.GetFoodPointMovements(DateTimeFilter.FromDate, DateTimeFilter.ToDate,
                PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, pointId, selectedFoodPointId);
            // Null results become an empty sequence so handlers can enumerate without a null
            // check.
            model.Results = model.Results ?? Enumerable.Empty<MovementResponse>();
            // Updating the total count lets PaginationHelper recompute HasNext and HasPrevious for
            // the paging commands.
            PaginationHelper.ItemsCount = model.Count;
            await OnMovementsLoaded(model);
        }

        /// <summary>
        /// Hook for derived classes to show the loaded page; this class does nothing with the
        /// results itself.
        /// </summary>
        protected virtual Task OnMovementsLoaded(CallCenterApiParent<IEnumerable<MovementResponse>> model)
        {
            return Task.CompletedTask;
        }

        public override void Dispose()
        {
            // Detaches the handler added in the constructor before the base cleanup runs.
            PaginationHelper.ItemsPerPageChanged -= PaginationPerPageItemsChanged;
            base.Dispose();
        }
    }
}
