/*
 * A screen for accepting an incoming food-point movement into the warehouse. OnNavigated loads all
 * products and then the movement in the background. It gives each item the title and id of the
 * product with the same ArticulId, numbers the rows and publishes them on the UI thread. The
 * accept command shows a waiting dialog and sends the item counts to AcceptReadyProducts first;
 * only if that succeeds does it mark the movement accepted through UpdateMovement. After both
 * calls succeed, the screen switches back to the list it came from and reloads that list. The
 * update, delete and create-item overrides do nothing, so the base commands cannot edit the items
 * here.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class RecieveFoodPointMovementsViewModel : CreateUpdateProductItemViewModelBase<MovementItemViewModel>
    {
        private readonly IAccountStore _accountStore;
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IMovementApiService _movementApiService;
        private readonly IProductApiService _productApiService;
        private readonly IDialogNavigationService _dialogNavigationService;

        public FoodPointMovementsListViewModel FromNavigateViewModel { get; set; }
        public MovementModelBase MovementModelBase { get; set; }

        public int WorkerId => _accountStore.CurrentAccount.Id;
        public DateTime CreatedAt { get; set; }

        public DelegateCommand NavigateBackCommand { get; set; }
        public DelegateCommand AcceptedCommand { get; set; }

        public RecieveFoodPointMovementsViewModel(IAccountStore accountStore, IWarehouseApiService warehouseApiService,
            IMovementApiService movementApiService, IProductApiService productApiService, IDialogNavigationService dialogNavigationService)
        {
            _accountStore = accountStore;
            _warehouseApiService = warehouseApiService;
            _movementApiService = movementApiService;
            _productApiService = productApiService;
            _dialogNavigationService = dialogNavigationService;

            AcceptedCommand = new DelegateCommand(async () => await ExecuteAcceptedCommand());
            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);
        }

        private void ExecuteNavigateBackCommand()
        {
            // The shared host's content is switched back to the list view model before that list
            // reloads.
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
            // The reload runs on a thread-pool thread and is not awaited, so going back returns at
            // once.
            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }

        private async Task ExecuteAcceptedCommand()
        {
            // The waiting dialog is closed in the finally block, whether accepting succeeds, fails
            // with a message or throws.
            _dialogNavigationService.ShowDialog<WaitingViewModel>();
            try
            {
                await ExecuteAcceptInner();
            }
            catch (Exception)
            {
                // An exception ends the command without a message, and the finally block still
                // closes the waiting dialog.
                return;
            }
            finally
            {
                _dialogNavigationService.CloseDialog<ModalNavigationStore>();
            }

        }

        private async Task ExecuteAcceptInner()
        {
            // Select is lazy, so this projection runs when AcceptReadyProducts enumerates it.
            // Entity.Count is cast to decimal for the warehouse request.
            var readyProducts = Items.Select(x => new AcceptedReadyProduct
            {
                Count = (decimal)x.Entity.Count,
                ProductArticulId = x.Entity.ArticulId,
                ProductId = x.Entity.ProductId
            });

            var warehouseResponse = await _warehouseApiService.AcceptReadyProducts(readyProducts);
            if (!warehouseResponse.IsSuccess)
            {
                _dialogNavigationService.CloseDialog<ModalNavigationStore>();
                // One specific error code gets a message about the connection. Any other error
                // gets a general failure message.
                if (warehouseResponse.ErrorCode == Constants.ErrorWhileReqeustToChangeWarehouseCount)
                {
                    System.Windows.Forms.MessageBox.Show("Не удалось выполнить данную функцию\nпроверьте интернет соединение");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Что то пошло не так!");
                }
                return;
            }


            // Here ProductId is filled from ArticulId, unlike the warehouse payload above. Id ties
            // each row to its existing movement item.
            var movementItems = Items.Select(x => new MovementItem
            {
                Count = x.Entity.Count,
                ProductId = x.Entity.ArticulId,
                Id = x.Entity.MovementItemId
            });

            // The header fields are copied from the loaded movement; only Status, the income type,
            // the item list and AcceptedAt are set here. AcceptedAt goes through a string
            // round-trip of DateTime.Now, which drops the fraction of a second.
            MovementRequest request = new MovementRequest
            {
                CallCenterComment = MovementModelBase.CallCenterComment,
                FoodPointComment = MovementModelBase.FoodPointComment,
                Getter = MovementModelBase.Getter,
                Sender = MovementModelBase.Sender,
                Status = "accepted",
                MovementTypeString = "income",
                Id = MovementModelBase.Id,
                Created = MovementModelBase.Created,
                Movements = movementItems,
                AcceptedAt = DateTimeOffset.Parse(DateTime.Now.ToString()).DateTime
            };

            // If the update fails after the stock has already changed, the user is told and the
            // screen stays open.
            var movementResponse = await _movementApiService.UpdateMovement(request);
            if (!movementResponse.IsSuccess)
            {
                _dialogNavigationService.CloseDialog<ModalNavigationStore>();
                System.Windows.Forms.MessageBox.Show("Что то пошло не так!");
                return;
            }
            ExecuteNavigateBackCommand();
        }

        public void OnNavigated((int MovementId, FoodPointMovementsListViewModel ViewModel) tuple)
        {
            // The list view model is kept so ExecuteNavigateBackCommand can return to it and
            // reload it.
            FromNavigateViewModel = tuple.ViewModel;
            // The continuation runs only if loading finished without a fault or cancellation.
            // Otherwise the screen keeps its previous items.
            Task.Run(async () =>
            {
                // Products are loaded before the movement because the continuation needs
                // AllProducts to resolve titles.
                AllProducts = await _productApiService.GetAllProducts();
                return await _movementApiService.GetFoodPointMovement(tuple.MovementId);
            })
            .ContinueWith(task =>
            {
                // Each item takes the title and id of the first product whose ArticulId matches
                // its own.
                var movementViewModels = MovementItemViewModel.BuildIn(task.Result.Movements, m =>
                {
                    var product = AllProducts.FirstOrDefault(x => x.ArticulId == m.ArticulId);
                    m.ProductTitle = product.Title;
                    m.ProductId = product.Id;
                });

                var numers = NumerationModel<MovementItemViewModel>.Build(movementViewModels, 0);

                // The continuation runs on a pool thread, so the bound properties and the
                // collection are replaced through the UI dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // MovementModelBase and CreatedAt are plain auto-properties, so their changes
                    // are raised explicitly below.
                    MovementModelBase = task.Result;
                    Items = new System.Collections.ObjectModel.ObservableCollection<NumerationModel<MovementItemViewModel>>(numers);
                    CreatedAt = task.Result.Created;
                    OnPropertyChanged(nameof(MovementModelBase));
                    OnPropertyChanged(nameof(CreatedAt));
                });

            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }


        /// <summary>
        /// The items come from the loaded movement, and this override, like the two after it,
        /// leaves them unchanged.
        /// </summary>
        protected override void ExecuteUpdateCommand(NumerationModel<MovementItemViewModel> model)
        {
        }

        protected override void ExecuteDeleteCommand(NumerationModel<MovementItemViewModel> model)
        {
        }

        protected override void ExecuteCreateOrUpdateItemCommand()
        {
        }
    }
}
