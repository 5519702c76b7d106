/*
 * Shows a paged list of ingredient stock in food-point warehouses, filtered by a chosen food point
 * and an ingredient text. The constructor starts a background load of the food-point and
 * ingredient filter lists, each headed by an "All" entry, and then loads the first page.
 * Searching, paging and changing items per page all end in Initialize. Initialize reads the shared
 * PaginationHelper state and the filters, requests one page from the food point API and replaces
 * Collection.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Parameters;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class FoodPointIngredientWarehousesListViewModel : ViewModelBase
    {
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IFoodPointApiService _foodPointApiService;

        private ObservableCollection<FoodPointWarehouseItem> _collection;
        public ObservableCollection<FoodPointWarehouseItem> Collection
        {
            get { return _collection; }
            set { SetProperty(ref _collection, value); }
        }
        private string _ingredientString;

        public string IngredientString
        {
            get { return _ingredientString; }
            set { SetProperty(ref _ingredientString, value); }
        }
        private ObservableCollection<IngredientAndSemiProductCustom> _ingredients;
        /// <summary>
        /// Exposed as IEnumerable so only this class fills the list; the view sees additions
        /// through the underlying ObservableCollection.
        /// </summary>
        public IEnumerable<IngredientAndSemiProductCustom> Ingredients => _ingredients;
        private ObservableCollection<FoodPoint> _foodPoints;
        public IEnumerable<FoodPoint> FoodPoints => _foodPoints;
        public PaginationHelper PaginationHelper { get; set; } = new();
        public DelegateCommand NextPage { get; set; }
        public DelegateCommand PreviousPage { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        private ProductCategory _selectedCategory;

        public ProductCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set { SetProperty(ref _selectedCategory, value); }
        }
        private FoodPoint _selectedFoodPoint;

        public FoodPoint SelectedFoodPoint
        {
            get { return _selectedFoodPoint; }
            set { SetProperty(ref _selectedFoodPoint, value); }
        }
        public IEnumerable<ItemPerPage> ItemPerPages => ItemPerPage.GetItemPerPages();
        public FoodPointIngredientWarehousesListViewModel(
            IWarehouseApiService warehouseApiService,
            IFoodPointApiService foodPointApiService,
            IIngredientApiSerivce ingredientApiSerivce)
        {
            // Prism re-checks these commands when PaginationHelper raises changes for HasNext or
            // HasPrevious, so the buttons disable at the ends of the list.
            NextPage = new DelegateCommand(ExecuteNextPage).ObservesCanExecute(() => PaginationHelper.HasNext);
            PreviousPage = new DelegateCommand(ExecutePreviousPage).ObservesCanExecute(() => PaginationHelper.HasPrevious);
            SearchCommand = new DelegateCommand(ExecuteSearchCommand);
            // Dispose removes this handler again, so the helper stops calling into a disposed view
            // model.
            PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;
            _warehouseApiService = warehouseApiService;
            _foodPointApiService = foodPointApiService;

            Task.Run(async () =>
            {
                // The placeholder with value 0 stands for "all ingredients" and is always the
                // first item.
                _ingredients = new ObservableCollection<IngredientAndSemiProductCustom>()
                {
                    new IngredientAndSemiProductCustom(new Domain.Entities.UnitType(),Resources.All,0)
                };
                _foodPoints = new ObservableCollection<FoodPoint>()
                {
                    new FoodPoint()
                    {
                        // Id 0 matches what Initialize sends when no food point is selected, so
                        // picking "All" and picking nothing query the same way.
                        Id = 0,
                        OrganizationName = Resources.All
                    }
                };
                var foodPoints = await _foodPointApiService.GetFoodPoints();
                var ingredients = await ingredientApiSerivce.GetAllIngredients();
                // This code runs on a thread-pool thread, and WPF-bound collections must be
                // changed on the UI thread, so the adds are marshalled through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var item in foodPoints)
                    {
                        _foodPoints.Add(item);
                    }

                    foreach (var item in ingredients)
                    {
                        _ingredients.Add(IngredientAndSemiProductCustom.Build(item));
                    }

                    // The view may have read the lists before the fields were assigned above.
                    OnPropertyChanged(nameof(FoodPoints));
                    OnPropertyChanged(nameof(Ingredients));
                });
                // The first page is requested only after both filter lists are filled.
                await Initialize();
            });


        }
        private void ExecuteSearchCommand()
        {
            // A new search starts again from page 1. For example, a search made while on page 5
            // could return fewer than five pages, and keeping page 5 would show an empty list.
            PaginationHelper.CurrentPage = 1;
            Task.Run(async () =>
            {
                await Initialize();
            });
        }
        public void PaginationPerPageItemsChanged()
        {
            Task.Run(async () =>
            {
                await Initialize();
            });
        }
        private async void ExecutePreviousPage()
        {
            // PreviousPage can only run while HasPrevious is true, so this decrement is guarded by
            // the command's can-execute.
            PaginationHelper.CurrentPage--;
            await Initialize();
        }

        private async void ExecuteNextPage()
        {
            PaginationHelper.CurrentPage++;
            await Initialize();
        }

        public async Task Initialize()
        {
            // A missing selection becomes 0, the same value the "All" entry carries.
            var selectedFoodPointId = SelectedFoodPoint == null ? 0 : SelectedFoodPoint.Id;

            var response = await _foodPointApiService
                .GetFoodPointWarehouseIngredients(
                PaginationHelper.CurrentPage,
                PaginationHelper.ItemsPerPage,
                selectedFoodPointId,
                IngredientString);
            // The paging state takes response.Count. Each row of Results is reduced to ingredient
            // Id, count and food point Id.
            PaginationHelper.ItemsCount = response.Count;
            var items = new List<FoodPointWarehouseItem>();
            foreach (var itemResponse in response.Results)
            {
                var item = new FoodPointWarehouseItem();
                item.ProductId = itemResponse.IngredientId;
                item.Count = itemResponse.Count;
                item.FoodPointId = itemResponse.FoodPointId;
                items.Add(item);
            }

            // A new collection is assigned rather than the old one being edited, so the setter's
            // change notification makes the view rebind.
            Collection = new ObservableCollection<FoodPointWarehouseItem>(items);
        }

        public override void Dispose()
        {
            PaginationHelper.ItemsPerPageChanged -= PaginationPerPageItemsChanged;
            base.Dispose();
        }
    }
}
