/*
 * Shows paged warehouse stock of ready products per food point, and lets the user step from a list
 * of food point movements into a movement's detail view and back. The warehouse list seeds its
 * category and food point filters with an "All" entry, fills them in the background, then loads
 * the first page. Every filter change, search, page step or page-size change funnels into
 * Initialize, which queries one page and rebuilds the displayed collection. For movements, the
 * list view model resolves a detail or receive view model from the service provider, swaps it into
 * the shared layout's content and passes itself along. The detail view later restores the list as
 * content and reloads it.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Properties;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// Loads one page of food point warehouse items at a time and turns the raw ids into titles
    /// using the category and food point lists it loaded earlier.
    /// </summary>
    public class FoodPointReadyProductWarehousesListViewModel : ViewModelBase
    {
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IFoodPointApiService _foodPointApiService;

        private ObservableCollection<FoodPointWarehouseItem> _collection;
        private string _productString;
        private ObservableCollection<FoodPoint> _foodPoints;
        private ObservableCollection<ProductCategory> _categories;

        private ProductCategory _selectedCategory;
        private FoodPoint _selectedFoodPoint;

        public ObservableCollection<FoodPointWarehouseItem> Collection
        {
            get => _collection;
            set => SetProperty(ref _collection, value);
        }

        public string ProductString
        {
            get => _productString;
            set => SetProperty(ref _productString, value);
        }

        /// <summary>
        /// Exposed as IEnumerable over the private observable collections, so items added later on
        /// the dispatcher still reach bound views.
        /// </summary>
        public IEnumerable<ProductCategory> Categories => _categories;
        public IEnumerable<FoodPoint> FoodPoints => _foodPoints;

        public ProductCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Changing a filter reloads at once and resets the current page to 1, as Search
                // does.
                SetProperty(ref _selectedCategory, value, async () =>
                {
                    PaginationHelper.CurrentPage = 1;
                    await Initialize();
                });
            }
        }

        public FoodPoint SelectedFoodPoint
        {
            get => _selectedFoodPoint;
            set
            {
                SetProperty(ref _selectedFoodPoint, value, async () =>
                {
                    PaginationHelper.CurrentPage = 1;
                    await Initialize();
                });
            }
        }

        public SortModel SortModel { get; set; }
        public IEnumerable<ItemPerPage> ItemPerPages => ItemPerPage.GetItemPerPages();

        public PaginationHelper PaginationHelper { get; set; } = new PaginationHelper();

        public DelegateCommand NextPage { get; set; }
        public DelegateCommand PreviousPage { get; set; }

        public DelegateCommand SearchCommand { get; set; }
        /// <summary>
        /// categoryApiService is not stored because categories are fetched only once, here.
        /// </summary>
        public FoodPointReadyProductWarehousesListViewModel(IWarehouseApiService warehouseApiService, IFoodPointApiService foodPointApiService, ICategoryApiService categoryApiService)
        {
            // ObservesCanExecute re-queries these commands when PaginationHelper raises a change
            // for HasNext or HasPrevious, so the page buttons enable and disable as ItemsCount and
            // CurrentPage move.
            NextPage = new DelegateCommand(ExecuteNextPage).ObservesCanExecute(() => PaginationHelper.HasNext);
            PreviousPage = new DelegateCommand(ExecutePreviousPage).ObservesCanExecute(() => PaginationHelper.HasPrevious);

            SearchCommand = new DelegateCommand(ExecuteSearchCommand);

            PaginationHelper.ItemsPerPageChanged += PaginationPerPageItemsChanged;

            _warehouseApiService = warehouseApiService;
            _foodPointApiService = foodPointApiService;

            // Loading runs off the UI thread, but the lists are bound to the view, so the adds
            // below are marshalled through the dispatcher. The first Initialize waits until both
            // lists are filled, so titles can be resolved on the first page.
            Task.Run(async () =>
            {
                // The "All" entries carry Id 0, the same id Initialize sends when nothing is
                // selected.
                _categories = new ObservableCollection<ProductCategory>
                {
                    new ProductCategory
                    {
                        Id = 0,
                        Title = Resources.All
                    }
                };

                _foodPoints = new ObservableCollection<FoodPoint>
                {
                    new FoodPoint
                    {
                        Id = 0,
                        OrganizationName = Resources.All
                    }
                };

                var cats = await categoryApiService.GetCategoriesByIngredient();
                var foodPoints = await _foodPointApiService.GetFoodPoints();

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var item in foodPoints)
                    {
                        _foodPoints.Add(item);
                    }

                    foreach (var item in cats)
                    {
                        _categories.Add(item);
                    }
                });

                await Initialize();
            });
        }

        private void ExecuteSearchCommand()
        {
            // A new search starts from page 1, since the previous page number may be past the end
            // of the new result set.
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

        /// <summary>
        /// Runs from a command, hence async void. The page number changes before the reload so
        /// Initialize fetches the new page. CanExecute keeps CurrentPage within the range
        /// PaginationHelper reports.
        /// </summary>
        private async void ExecutePreviousPage()
        {
            PaginationHelper.CurrentPage--;
            await Initialize();
        }

        private async void ExecuteNextPage()
        {
            PaginationHelper.CurrentPage++;
            await Initialize();
        }

        /// <summary>
        /// Reads the current filters and page from PaginationHelper, fetches that page, records the
        /// returned count for paging, and builds display items. The category filter uses ArticulId
        /// while the food point filter uses Id. A null selection sends 0 for either.
        /// </summary>
        public async Task Initialize()
        {
            var categoryId = SelectedCategory == null ? 0 : SelectedCategory.ArticulId;
            var foodPointId = SelectedFoodPoint == null ? 0 : SelectedFoodPoint.Id;

            var result = await _foodPointApiService
                .GetFoodPointWarehouseProducts(PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, categoryId, foodPointId, ProductString);

            PaginationHelper.ItemsCount = result.Count;

            var newResult = new List<FoodPointWarehouseItem>();
            foreach (var item in result.Results)
            {
                var vm = new FoodPointWarehouseItem
                {
                    CategoryId = item.CategoryId,
                    ProductId = item.ProductId,
                    Count = item.Count,
                    FoodPointId = item.FoodPointId
                };

                // Matching is by ArticulId against the cached categories. An item whose category
                // or product is not found keeps a null title rather than being dropped.
                var category = _categories.FirstOrDefault(x => x.ArticulId == item.CategoryId);
                if (category != null)
                {
                    var movementItem = category.Products.FirstOrDefault(x => x.ArticulId == item.ProductId);
                    vm.CategoryTitle = category.Title;
                    vm.ProductTitle = movementItem?.Title;
                }
                
                var node = _foodPoints.FirstOrDefault(x => x.Id == item.FoodPointId);
                vm.FoodPointTitle = node?.Title;

                newResult.Add(vm);
            }

            // A new collection is assigned instead of mutating the old one, so SetProperty raises
            // a single change notification for the whole page.
            Collection = new ObservableCollection<FoodPointWarehouseItem>(newResult);
        }

        public override void Dispose()
        {
            // Unsubscribing releases the view model from PaginationHelper's event.
            PaginationHelper.ItemsPerPageChanged -= PaginationPerPageItemsChanged;
            base.Dispose();
        }
    }

    /// <summary>
    /// Shows the line items of one food point movement and returns to the list view model it was
    /// opened from.
    /// </summary>
    public class FoodPointMovementsDetailViewModel : ViewModelBase
    {
        private readonly IMovementApiService _movementApiService;
        private readonly IProductApiService _productApiService;

        public IEnumerable<Product> AllProducts { get; set; }

        public FoodPointMovementsListViewModel FromNavigateViewModel { get; set; }
        public MovementModelBase MovementModelBase { get; set; }

        public DelegateCommand NavigateBackCommand { get; set; }

        public ObservableCollection<NumerationModel<MovementItemViewModel>> Items { get; set; }

        public FoodPointMovementsDetailViewModel(IMovementApiService movementApiService, IProductApiService productApiService)
        {
            _movementApiService = movementApiService;
            _productApiService = productApiService;

            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);
        }

        /// <summary>
        /// Puts the originating list back into the layout's content and reloads it in the
        /// background, without waiting for the reload.
        /// </summary>
        private void ExecuteNavigateBackCommand()
        {
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;

            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }

        /// <summary>
        /// tuple.Item1 is the movement id and Item2 is the list to return to. Products and the
        /// movement are fetched in the background. The continuation runs only if that task
        /// completed, so a failed load leaves Items unset. Each line gets its product title and id
        /// by matching ArticulId against all products.
        /// </summary>
        public void OnNavigated((int, FoodPointMovementsListViewModel) tuple)
        {
            FromNavigateViewModel = tuple.Item2;

            Task.Run(async () =>
            {
                var products = await _productApiService.GetAllProducts();
                AllProducts = products;

                return await _movementApiService.GetFoodPointMovement(tuple.Item1);
            })
            .ContinueWith(t =>
            {
                var models = MovementItemViewModel.BuildIn(t.Result.Movements, m =>
                {
                    var product = AllProducts.FirstOrDefault(x => x.ArticulId == m.ArticulId);
                    m.ProductTitle = product.Title;
                    m.ProductId = product.Id;
                });

                var result = NumerationModel<MovementItemViewModel>.Build(models);

                // MovementModelBase and Items are plain auto-properties, so change notifications
                // are raised by hand after assigning them on the dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MovementModelBase = t.Result;
                    Items = new ObservableCollection<NumerationModel<MovementItemViewModel>>(result);

                    OnPropertyChanged(nameof(MovementModelBase));
                    OnPropertyChanged(nameof(Items));
                });
            },
                TaskContinuationOptions.OnlyOnRanToCompletion);
        }
    }

    /// <summary>
    /// List of food point movements whose update and detail actions replace the layout's content
    /// with a freshly resolved view model.
    /// </summary>
    public class FoodPointMovementsListViewModel : ReadyProductMovementBaseViewModel
    {
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// The layout hosting this list. It must be set before the update or detail commands run,
        /// because both write to its ContentViewModel.
        /// </summary>
        public ApplicationSettingLayoutViewModel ViewModel { get; set; }

        public FoodPointMovementsListViewModel(IFoodPointApiService foodPointApiService,
            IMovementApiService movementApiService,
            Shared.Services.IRegEditValueProvider regEditValueProvider,
            IMagicApiService magicApiService,
            IServiceProvider serviceProvider) : base(movementApiService, regEditValueProvider, magicApiService, foodPointApiService)
        {
            _serviceProvider = serviceProvider;
        }

        protected override void ExecuteUpdateCommand(MovementResponse movement)
        {
            var vm = _serviceProvider.GetRequiredService<RecieveFoodPointMovementsViewModel>();
            ViewModel.ContentViewModel = vm;

            // Passing this lets the target view navigate back to the same list instance.
            vm.OnNavigated((movement.Id, this));
        }

        protected override void ExecuteDetailCommand(MovementResponse movement)
        {
            var vm = _serviceProvider.GetRequiredService<FoodPointMovementsDetailViewModel>();
            ViewModel.ContentViewModel = vm;

            vm.OnNavigated((movement.Id, this));
        }

        /// <summary>
        /// Replaces Movements with the page of results just loaded.
        /// </summary>
        protected override async Task OnMovementsLoaded(Shared.Models.CallCenterApiParent<IEnumerable<MovementResponse>> model)
        {
            Movements = new ObservableCollection<MovementResponse>(model.Results);
        }
    }
}
