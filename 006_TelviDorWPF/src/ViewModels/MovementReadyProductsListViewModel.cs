/*
 * Lists ready-product movements and drives the actions on them. The constructor loads outlets for
 * the picker in the background, dropping call-center points and appending an "All" entry, and
 * OnMovementsLoaded fills in each loaded movement's outlet title. Detail, update and return each
 * resolve a fresh view model from the service provider, swap it into the shared layout's
 * ContentViewModel and pass it the movement id and this instance, so it can navigate back and
 * reload. Printing either builds one movement's slip from the category catalog, or fetches a
 * report for the date filter and prints one slip per outlet. Delete asks for confirmation and then
 * reloads through Initialize.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.WPF.PrinterView;
using TelviDor.WPF.Properties;
using TelviDor.WPF.ViewModels.Common;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace TelviDor.WPF.ViewModels
{
    public class MovementReadyProductsListViewModel : ReadyProductMovementBaseViewModel, IHaveContentViewModel
    {

        private readonly IFoodPointApiService _foodPointApiService;
        private readonly IMovementApiService _movementApiService;
        private readonly ICategoryApiService _categoryApiService;
        private readonly IServiceProvider _serviceProvider;
        private string _searchingStirng;
        /// <summary>
        /// Layout whose ContentViewModel is replaced on navigation. It has to be assigned before
        /// the return, detail or update commands run, since all three dereference it.
        /// </summary>
        public ApplicationSettingLayoutViewModel ViewModel { get; set; }
        public string SearchingString
        {
            get => _searchingStirng;
            set => SetProperty(ref _searchingStirng, value);
        }
        public ObservableCollection<FoodPoint> FoodPoints { get; set; }
        public DelegateCommand<MovementResponse> ReturnCommand { get; set; }
        public DelegateCommand<MovementResponse> PrintCommand { get; set; }
        public DelegateCommand PrintAllCommand { get; set; }
        public MovementReadyProductsListViewModel(IFoodPointApiService foodPointApiService, IMovementApiService movementApiService, IRegEditValueProvider regEditValueProvider, IMagicApiService magicApiService, ICategoryApiService categoryApiService, IServiceProvider serviceProvider)
            : base(movementApiService, regEditValueProvider, magicApiService, foodPointApiService)
        {
            ReturnCommand = new DelegateCommand<MovementResponse>(ExecuteReturnCommand);
            PrintCommand = new DelegateCommand<MovementResponse>(async m => await ExecutePrintCommand(m));
            PrintAllCommand = new DelegateCommand(ExecutePrintAllCommand);
            _foodPointApiService = foodPointApiService;
            _movementApiService = movementApiService;
            _categoryApiService = categoryApiService;
            _serviceProvider = serviceProvider;
            // Runs on the thread pool so construction returns at once. FoodPoints stays null until
            // this finishes, and the final OnPropertyChanged makes bindings pick up the new
            // collection.
            Task.Run(async () =>
            {
                IEnumerable<FoodPoint> allPoints = Enumerable.Empty<FoodPoint>();
                try
                {
                    allPoints = await foodPointApiService.GetFoodPoints() ?? Enumerable.Empty<FoodPoint>();
                }
                catch (Exception)
                {
                    // The picker still gets the "All" entry when outlets cannot be loaded.
                }
                FoodPoints = new(allPoints.Where(x => !x.IsCallCenter));
                // The "All" entry sets only Address, so its Id keeps the type's default value.
                FoodPoints.Add(new FoodPoint { Address = Resources.All });
                OnPropertyChanged(nameof(FoodPoints));
            });
        }
        private void ExecutePrintAllCommand()
        {
            Task.Run(async () =>
            {
                // With no outlet selected, the report is requested with an outlet id of 0.
                var foodPointId = SelectedFoodPoint == null ? 0 : SelectedFoodPoint.Id;
                var movements = await _movementApiService.GetMovementReport(DateTimeFilter.FromDate, DateTimeFilter.ToDate, foodPointId);
                // The report is fetched off the UI thread; the printing loop then runs on the UI
                // thread through the application dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var foodPoint in movements.FoodPoints)
                    {
                        var categories = foodPoint.Categories.Select(x => new CategoryMin
                        {
                            Title = x.Title,
                            Products = x.Products.Select(z => new ProductMin
                            {
                                Title = z.Title,
                                Count = z.Count
                            })
                        });
                        // categories is a deferred query, evaluated here and again when printed.
                        // An outlet whose categories hold no products at all prints no slip.
                        if (categories.SelectMany(z => z.Products).Any())
                        {
                            PrintHelper.PrintMovement(new MovementPrintModel
                            {
                                From = DateTimeFilter.FromDate,
                                To = DateTimeFilter.ToDate,
                                FoodPointTitle = foodPoint.Address,
                                Categories = categories
                            });
                        }
                    }
                });
            });
        }
        /// <summary>
        /// Walks the whole catalog and keeps, for each category, the products whose ArticulId
        /// matches a movement item's ProductId. The slip therefore follows catalog order, and
        /// movement items outside the catalog are not printed. Example: category A holds products 1
        /// and 2, and the movement has product 2 with count 5; the slip shows A with one line,
        /// product 2's title and 5. Categories with no match are dropped.
        /// </summary>
        private async Task ExecutePrintCommand(MovementResponse m)
        {
            var allCategories = await _categoryApiService.GetCategoriesByIngredient(false, true);
            var item = await _movementApiService.GetFoodPointMovement(m.Id);
            List<CategoryMin> categoryMins = new();
            foreach (var category in allCategories)
            {
                var productMins = new List<ProductMin>();
                CategoryMin categoryMin = new()
                {
                    Title = category.Title,
                };
                foreach (var product in category.Products)
                {
                    var exists = item.Movements.FirstOrDefault(x => x.ProductId == product.ArticulId);
                    if (exists != null)
                    {
                        productMins.Add(new ProductMin
                        {
                            Count = exists.Count,
                            Title = product.Title
                        });
                    }
                }
                if (productMins.Any())
                {
                    categoryMin.Products = productMins;
                    categoryMins.Add(categoryMin);
                }
            }
            PrintHelper.PrintMovement(new MovementPrintModel
            {
                Comment = item.CallCenterComment,
                Created = item.Created,
                Categories = categoryMins,
                FoodPointTitle = m.FoodPointTitle
            });
        }
        private void ExecuteReturnCommand(MovementResponse movement)
        {
            var viewModel = _serviceProvider.GetRequiredService<CallCenterRecieveMovementViewModel>();
            ViewModel.ContentViewModel = viewModel;
            viewModel.OnNavigated((movement.Id, this));
        }
        protected override void ExecuteDetailCommand(MovementResponse movement)
        {
            var viewModel = _serviceProvider.GetRequiredService<DetailMovementReadyProductViewModel>();
            ViewModel.ContentViewModel = viewModel;
            viewModel.OnNavigatedTo((movement.Id, movement.FoodPointTitle, this));
        }
        protected override void ExecuteUpdateCommand(MovementResponse movement)
        {
            var viewModel = _serviceProvider.GetRequiredService<UpdateMovementReadyProductViewModel>();
            ViewModel.ContentViewModel = viewModel;
            viewModel.OnNavigatedTo((movement.Id, this));
        }
        protected override async Task ExecuteDeleteCommand(MovementResponse movement)
        {
            // Only an explicit No cancels; with YesNo buttons the other result is Yes.
            if (System.Windows.Forms.MessageBox.Show("Вы действительно хотите удалить данное перемещение?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            var deleteResult = await _movementApiService.DeleteMovement(movement.Id);
            // A failed delete leaves the list as it is and shows no message.
            if (deleteResult.IsSuccess)
            {
                await Initialize();
            }
        }
        /// <summary>
        /// Outlets are fetched again on every load and matched by Id against each movement's
        /// Getter; a Getter with no match leaves FoodPointTitle null. Movements is then replaced by
        /// a new collection rather than updated in place.
        /// </summary>
        protected override async Task OnMovementsLoaded(CallCenterApiParent<IEnumerable<MovementResponse>> model)
        {
            var points = await _foodPointApiService.GetFoodPoints();
            points = points ?? Enumerable.Empty<FoodPoint>();
            foreach (var item in model.Results)
            {
                item.FoodPointTitle = points.FirstOrDefault(x => x.Id == item.Getter)?.Address;
            }
            Movements = new(model.Results);
        }
    }
}
