/*
 * Shows a movement that the call center receives from a food point and lets it be accepted.
 * OnNavigated loads all products and the movement on a pool thread, then a continuation builds
 * numbered item view models, matching products by ArticulId, and publishes them on the UI thread.
 * AcceptedCommand sends the loaded header and current items back as an update with status
 * "accepted" and type "return", then returns to the list view model that opened this screen, which
 * reloads itself. OnNavigated must have completed before accepting, because FromNavigateViewModel
 * and MovementModelBase come from it.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class CallCenterRecieveMovementViewModel : CreateUpdateProductItemViewModelBase<MovementItemViewModel>
    {
        private readonly IMovementApiService _movementApiService;
        private readonly IProductApiService _productApiService;
        private readonly IDialogNavigationService _dialogNavigationService;

        /// <summary>
        /// List view model that opened this screen. OnNavigated sets it, and both the back and
        /// accept paths use it to swap the content back.
        /// </summary>
        public MovementReadyProductsListViewModel FromNavigateViewModel { get; set; }

        /// <summary>
        /// Movement loaded in OnNavigated. Every header field of the accept request is copied from
        /// it.
        /// </summary>
        public MovementModelBase MovementModelBase { get; set; }

        public DelegateCommand NavigateBackCommand { get; set; }
        public DelegateCommand AcceptedCommand { get; set; }

        public CallCenterRecieveMovementViewModel(IMovementApiService movementApiService, IProductApiService productApiService, IDialogNavigationService dialogNavigationService)
        {
            _movementApiService = movementApiService;
            _productApiService = productApiService;
            _dialogNavigationService = dialogNavigationService;

            AcceptedCommand = new DelegateCommand(async () => await ExecuteAcceptedCommand());
            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);
        }

        private void ExecuteNavigateBackCommand()
        {
            // Puts the list back as the host's content, then starts its Initialize on a pool
            // thread without waiting, so the list reloads after returning.
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }


        private async Task ExecuteAcceptedCommand()
        {

            // The waiting dialog is opened before the request, and the finally block closes it on
            // every outcome.
            _dialogNavigationService.ShowDialog<WaitingViewModel>();

            try
            {
                await ExecuteAcceptInner();
            }
            catch (Exception)
            {
            }
            finally
            {
                _dialogNavigationService.CloseDialog<Stores.ModalNavigationStore>();
            }
        }

        private async Task ExecuteAcceptInner()
        {
            // This is a deferred projection, so it runs when the request enumerates Movements.
            // Each item keeps its existing MovementItemId together with its count and ArticulId.
            var items = Items.Select(x => new MovementItem
            {
                Count = x.Entity.Count,
                ProductId = x.Entity.ArticulId,
                Id = x.Entity.MovementItemId,
            });

            // Sender, getter, comments, id and creation time come from the loaded movement
            // unchanged. Only status, type and AcceptedAt are set here.
            var request = new MovementRequest()
            {
                CallCenterComment = MovementModelBase.CallCenterComment,
                FoodPointComment = MovementModelBase.FoodPointComment,
                Getter = MovementModelBase.Getter,
                Sender = MovementModelBase.Sender,
                Status = "accepted",
                MovementTypeString = "return",
                Id = MovementModelBase.Id,
                Created = MovementModelBase.Created,
                Movements = items,
                AcceptedAt = DateTimeOffset.Parse(DateTime.Now.ToString()).DateTime
            };

            var result = await _movementApiService.UpdateMovement(request);

            // On failure the waiting dialog closes early, a message box appears and the screen
            // stays open. Only a successful update navigates back.
            if (!result.IsSuccess)
            {
                _dialogNavigationService.CloseDialog<Stores.ModalNavigationStore>();
                System.Windows.Forms.MessageBox.Show("Не удалось выполнить данную функцию\nпроверьте интернет соединение");
                return;
            }

            ExecuteNavigateBackCommand();
        }


        /// <summary>
        /// The tuple carries the movement id to load and the list view model to return to.
        /// </summary>
        public void OnNavigated((int movmentId, MovementReadyProductsListViewModel viewModel) tuple)
        {
            FromNavigateViewModel = tuple.viewModel;

            Task.Run(async () =>
            {
                // Products are loaded before the movement so that AllProducts is filled when the
                // continuation looks up titles.
                var products = await _productApiService.GetAllProducts();
                AllProducts = products;

                var result = await _movementApiService.GetFoodPointMovement(tuple.movmentId);

                return result;

            }).ContinueWith((t) =>
            {
                // Each item is matched to a product by ArticulId and takes that product's title
                // and Id. An item with no match keeps the values BuildIn gave it.
                var result = MovementItemViewModel.BuildIn(t.Result.Movements, (m) =>
                 {
                     var product = AllProducts.FirstOrDefault(x => x.ArticulId == m.ArticulId);
                     if (product is null) return;
                     m.ProductTitle = product.Title;
                     m.ProductId = product.Id;
                 });

                var res = NumerationModel<MovementItemViewModel>.Build(result);

                // Bound properties are assigned through the dispatcher because the continuation
                // runs off the UI thread. MovementModelBase and Created raise their change
                // notifications explicitly.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MovementModelBase = t.Result;
                    Items = new ObservableCollection<NumerationModel<MovementItemViewModel>>(res);
                    Created = t.Result.Created;

                    OnPropertyChanged(nameof(MovementModelBase));
                    OnPropertyChanged(nameof(Created));
                });

            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Editing commands inherited from the base class do nothing here, so the items shown
        /// cannot be changed on this screen.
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
