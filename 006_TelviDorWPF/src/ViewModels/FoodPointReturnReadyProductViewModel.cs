/*
 * Builds a list of ready products to send back from this food point to the call center, then
 * records the return in two steps. First the warehouse API takes the stock back. Only if it
 * succeeds is a "return" movement created from FoodPointId to CallCenterId. Items come from a
 * multi-select dialog or from the single-item editor, with duplicates merged by ArticulId. Both
 * ids are resolved in the background at construction, from the machine's activation key and the
 * first call center.
 */
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using TelviDor.WPF.Utils;
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelviDor.WPF.ViewModels
{
    public class FoodPointReturnReadyProductViewModel : CreateUpdateProductItemViewModelBase<MovementItemViewModel>
    {
        private readonly IAccountStore _accountStore;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IMovementApiService _movementApiService;
        private readonly INotificationService _notificationService;
        private readonly IWarehouseApiService _warehouseApiService;

        public int WorkerId => _accountStore.CurrentAccount.Id;

        public int FoodPointId { get; set; }
        /// <summary>
        /// Default used until the constructor's background load finds a call center.
        /// </summary>
        public int CallCenterId { get; set; } = 1;

        /// <summary>
        /// Computed, so CreateMovementCommand only re-evaluates when code raises a change for this
        /// name, as ResetValues, OnDialogClosed and ExecuteDeleteCommand do.
        /// </summary>
        public bool CanCreateMovement => Items.Count > 0;
        public string Comment { get; set; }

        public DelegateCommand CreateMovementCommand { get; set; }
        public DelegateCommand SelectMultpipleProductCommand { get; set; }
        public DelegateCommand ResetCommand { get; set; }

        /// <summary>
        /// A count or price of zero passes. Only negatives and a missing product are rejected.
        /// </summary>
        public override bool CanCreateItem
        {
            get
            {
                if (SelectedProduct == null)
                    return false;

                if (EditableCount < 0)
                    return false;

                if (EditablePrice < 0)
                    return false;

                return true;
            }
        }

        public object SelectedFoodPoint { get; private set; }

        public FoodPointReturnReadyProductViewModel(IAccountStore accountStore,
            IDialogNavigationService dialogNavigationService,
            IMagicApiService magicApiService,
            IMovementApiService movementApiService,
            IFoodPointApiService foodPointApiService,
            INotificationService notificationService,
            IWarehouseApiService warehouseApiService,
            IProductApiService productApiService)
        {
            _accountStore = accountStore;
            _dialogNavigationService = dialogNavigationService;
            _movementApiService = movementApiService;
            _notificationService = notificationService;
            _warehouseApiService = warehouseApiService;

            SelectMultpipleProductCommand = new DelegateCommand(ExecuteSelectMultpipleProductCommand);
            ResetCommand = new DelegateCommand(ExecuteResetCommand);

            CreateMovementCommand = new DelegateCommand(async () =>
            {
                await ExecuteCreateMovementCommand();
            })
            .ObservesCanExecute(() => CanCreateMovement);

            // Runs without being awaited, so FoodPointId and CallCenterId may still hold their
            // defaults if a movement is created before it finishes.
            Task.Run(async () =>
            {
                var key = await magicApiService.GetMainActivationKey();
                var products = await productApiService.GetAllProducts();
                AllProducts = products;

                // The outlet is the non-call-center food point whose activation key matches this
                // machine's main key; with no match, foodPoint is null and FoodPointId stays
                // unset.
                var foodPoint = (await foodPointApiService.GetFoodPoints())
                    .Where(x => !x.IsCallCenter)
                    .FirstOrDefault(x => x.ActivationKey == key);

                if (foodPoint != null)
                {
                    FoodPointId = foodPoint.Id;
                }

                var callCenter = (await foodPointApiService.GetCallCenters()).FirstOrDefault();
                if (callCenter != null)
                {
                    CallCenterId = callCenter.Id;
                }
            });
        }

        /// <summary>
        /// Shows a waiting dialog for the whole operation and always closes it in finally. On
        /// success the editor is cleared and every row's count is set to 0, but the rows themselves
        /// stay in Items. Exceptions are shown in a message box rather than rethrown.
        /// </summary>
        private async Task ExecuteCreateMovementCommand()
        {
            _dialogNavigationService.ShowDialog<WaitingViewModel>();

            try
            {
                var success = await CreateMovementInner();
                if (!success)
                    return;

                ResetValues();

                SelectedFoodPoint = null;
                Comment = null;

                foreach (var item in Items)
                {
                    item.Entity.Count = 0;
                }

                _notificationService.ShowNotificationWhenSuccess();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                _dialogNavigationService.CloseDialog<ModalNavigationStore>();
            }
        }

        /// <summary>
        /// Returns false without creating a movement when the warehouse rejects the return. In that
        /// case result.Value is matched against ProductId to name the product in the message.
        /// </summary>
        private async Task<bool> CreateMovementInner()
        {
            // The warehouse request identifies products by ProductId, while the movement below
            // puts ArticulId into its ProductId field.
            var returnReadyProducts = Items.Select(x => new ReturnReadyProduct
            {
                ProductId = x.Entity.ProductId,
                Count = (decimal)x.Entity.Count
            });

            var result = await _warehouseApiService.ReturnReadyProducts(returnReadyProducts);
            if (!result.IsSuccess)
            {
                var item = Items.FirstOrDefault(x => x.Entity.ProductId == result.Value);
                MessageBox.Show("На складе недостаточно " + item?.Entity.ProductTitle);

                return false;
            }

            var movements = Items.Select(x => new MovementItem
            {
                Count = x.Entity.Count,
                ProductId = x.Entity.ArticulId
            });

            var movementRequest = new MovementRequest
            {
                CallCenterComment = Comment,
                Movements = movements,
                Getter = CallCenterId,
                Sender = FoodPointId,
                Status = "created",
                Created = DateTimeOffset.Parse(DateTime.Now.ToString()).DateTime,
                MovementTypeString = "return"
            };

            return await _movementApiService.CreateMovement(movementRequest);
        }
           

        private void ExecuteResetCommand()
        {
            ResetValues();
            Items.Clear();
        }

        private void ExecuteSelectMultpipleProductCommand()
        {
            _dialogNavigationService.ShowDialog<SelectMultipleProductsListViewModel, IEnumerable<TelviDor.Domain.Entities.Product>>(OnDialogClosed);
        }

        /// <summary>
        /// Adds only dialog products whose ArticulId is not already listed. New rows are numbered
        /// after the current count and start with the default Count.
        /// </summary>
        private void OnDialogClosed(ModelDialogParameter<IEnumerable<Domain.Entities.Product>> parameter)
        {
            if (parameter.IsSuccess)
            {
                foreach (var product in parameter.Value)
                {
                    var item = new MovementItemViewModel
                    {
                        ArticulId = product.ArticulId,
                        ProductTitle = product.Title,
                        ProductId = product.Id
                    };

                    if (Items.FirstOrDefault(x=>x.Entity.ArticulId == product.ArticulId) == null)
                    {
                        Items.Add(new NumerationModel<MovementItemViewModel>()
                        {
                            Number = Items.Count + 1,
                            Entity = item
                        });
                    }
                }

                OnPropertyChanged(nameof(CanCreateMovement));
            }
        }

        /// <summary>
        /// In edit mode the row is found by its UniqueId and overwritten, throwing if it is gone.
        /// Otherwise an existing row with the same ArticulId gets the count added to it, for
        /// example 3 + 2 gives 5. Only a new ArticulId appends a row.
        /// </summary>
        protected override void ExecuteCreateOrUpdateItemCommand()
        {
            if (IsEditing)
            {
                var itemToUpdate = Items.FirstOrDefault(x => x.Entity.UniqueId == EditableItemGuidId);

                if (itemToUpdate is null)
                    throw new ArgumentNullException("Can not find item whle updating call center order item");

                itemToUpdate.Entity.Count = EditableCount;
                itemToUpdate.Entity.ProductTitle = SelectedProduct.Title;
                itemToUpdate.Entity.ArticulId = SelectedProduct.ArticulId;
            }
            else
            {
                var item = new MovementItemViewModel
                {
                    Count = EditableCount,
                    ArticulId = SelectedProduct.ArticulId,
                    ProductTitle = SelectedProduct.Title,
                    ProductId = SelectedProduct.Id
                };

                var itemToModify = Items.FirstOrDefault(x => x.Entity.ArticulId == SelectedProduct.ArticulId);
                if (itemToModify is null)
                {
                    var numeratedModel = NumerationModel<MovementItemViewModel>.Create(
                    item,
                    Items.Count + 1);

                    Items.Add(numeratedModel);
                }
                else
                {
                    itemToModify.Entity.Count += EditableCount;
                }

            }

            ResetValues();
        }

        protected override void ExecuteDeleteCommand(NumerationModel<MovementItemViewModel> model)
        {
            // The remaining rows keep their numbers. After removing row 2 of 3, the rows read 1
            // and 3.
            Items.Remove(model);
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanCreateMovement));
        }

        protected override void ExecuteUpdateCommand(NumerationModel<MovementItemViewModel> model)
        {
        }

        /// <summary>
        /// Clears the editor fields and re-raises both computed flags so the bound commands refresh
        /// their enabled state.
        /// </summary>
        private void ResetValues()
        {
            AutoSuggestedTextBoxText = string.Empty;
            SelectedProduct = null;
            EditableCount = 0;
            EditableItemGuidId = null;
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanCreateMovement));
        }
    }

}
