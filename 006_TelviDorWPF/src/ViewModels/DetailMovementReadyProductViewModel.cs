/*
 * Read-only view of one movement's items. OnNavigatedTo stores the food point title and the list
 * view model to return to, then loads all products and the movement on a pool thread and fills
 * each item's title by ArticulId. A continuation numbers the items and publishes them on the UI
 * thread, or shows the innermost exception message if the load failed. NavigateBackCommand
 * restores the list as content and reloads it.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class DetailMovementReadyProductViewModel : ViewModelBase
    {
        private readonly IProductApiService _productApiService;
        private readonly IMovementApiService _movementApiService;

        /// <summary>
        /// List view model that opened this view. OnNavigatedTo sets it, and the back command uses
        /// it to swap content back.
        /// </summary>
        public MovementReadyProductsListViewModel FromNavigateViewModel { get; set; }

        public ObservableCollection<NumerationModel<MovementItemViewModel>> Items { get; set; }
        public string FoodPointComment { get; set; }
        public string CallCenterComment { get; set; }

        public string FoodPointTitle { get; set; }

        public MovementModelBase MovementModelBase { get; set; }

        public DelegateCommand NavigateBackCommand { get; set; }

        public DetailMovementReadyProductViewModel(IProductApiService productApiService, IMovementApiService movementApiService)
        {
            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);

            _productApiService = productApiService;
            _movementApiService = movementApiService;
        }

        private void ExecuteNavigateBackCommand()
        {
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
            // Starts the list's Initialize on a pool thread without waiting, so the list refreshes
            // after returning.
            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }

        public void OnNavigatedTo((int movemenetId, string foodPointTitle, MovementReadyProductsListViewModel viewModel) item)
        {
            FoodPointTitle = item.foodPointTitle;
            FromNavigateViewModel = item.viewModel;

            Task.Run(async () =>
            {
                var products = await _productApiService.GetAllProducts();

                var movement = await _movementApiService.GetFoodPointMovement(item.movemenetId);

                // This is assigned on the pool thread. Its change notification is raised later on
                // the UI thread, together with Items.
                MovementModelBase = movement;

                var result = MovementItemViewModel.BuildIn(MovementModelBase.Movements, (m) =>
                {
                    // An item whose ArticulId matches no product gets a null title.
                    m.ProductTitle = products.FirstOrDefault(x => x.ArticulId == m.ArticulId)?.Title;
                });


                return result;

            }).ContinueWith((t) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (t.IsFaulted)
                    {
                        MessageBox.Show(t.Exception.GetBaseException().Message);
                        return;
                    }
                    var res = NumerationModel<MovementItemViewModel>.Build(t.Result);
                    Items = new ObservableCollection<NumerationModel<MovementItemViewModel>>(res);
                    OnPropertyChanged(nameof(MovementModelBase));
                    OnPropertyChanged(nameof(Items));
                });

            });

        }
    }
}
