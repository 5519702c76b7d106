/*
 * Call center screen for building a goods movement to a chosen food point. The constructor starts
 * a background load of products, food points that are not call centers, the call center id and
 * categories; any fault in that load is shown in a message box. Items come either one at a time
 * from the inherited entry fields, where counts are merged by ArticulId, or in bulk from a
 * multi-select dialog. The create command is enabled only when a food point is selected. It posts
 * the items with status "created" and type "income", prints a slip grouped by category, zeroes the
 * counts and sends a notification. ResetValues clears the entry fields and re-raises the enabling
 * properties.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.PrinterView;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using ModernWpf.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class CreateMovementReadyProductViewModel : CreateUpdateProductItemViewModelBase<MovementItemViewModel>
    {
        private readonly IAccountStore _accountStore;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IMovementApiService _movementApiService;
        private readonly INotificationService _notificationService;
        private readonly ICategoryApiService _categoryApiService;

        /// <summary>
        /// Filled by the constructor's background load and null until then. Items added before the
        /// load finishes get a null CategoryTitle through the ?. lookups.
        /// </summary>
        private IEnumerable<ProductCategory> _categories;
        private FoodPoint _selectedFoodPoint;


        /// <summary>
        /// Defaults to 1 and is replaced by the first organization returned for the activation key,
        /// if there is one.
        /// </summary>
        public int CallCenterId { get; set; } = 1;

        public int WorkerId => _accountStore.CurrentAccount.Id;

        /// <summary>
        /// Depends only on the selected food point. An empty item list still allows creating a
        /// movement.
        /// </summary>
        public bool CanCreateMovement => SelectedFoodPoint is not null;

        public ObservableCollection<FoodPoint> FoodPoints { get; set; }
        public FoodPoint SelectedFoodPoint
        {
            get => _selectedFoodPoint;
            set
            {
                // CanCreateMovement is raised as well because the create command observes it.
                // Without that, the button would not enable after a food point is picked.
                SetProperty(ref _selectedFoodPoint, value);
                OnPropertyChanged(nameof(CanCreateMovement));
            }
        }
        public string Comment { get; set; }

        public DelegateCommand CreateMovementCommand { get; set; }
        public DelegateCommand SelectMultpipleProductCommand { get; set; }
        public DelegateCommand ResetCommand { get; set; }

        /// <summary>
        /// A product must be selected, and only negative count or price is rejected. For example,
        /// count 0 with price 0 passes, while count -1 fails.
        /// </summary>
        public override bool CanCreateItem
        {
            get
            {
                if (SelectedProduct is null)
                    return false;

                if (EditableCount < 0)
                    return false;

                if (EditablePrice < 0)
                    return false;

                return true;
            }
        }

        public CreateMovementReadyProductViewModel(
            IAccountStore accountStore,
            IDialogNavigationService dialogNavigationService,
            IMovementApiService movementApiService,
            IFoodPointApiService foodPointApiService,
            INotificationService notificationService,
            ICategoryApiService categoryApiService,
            IProductApiService productApiService,
            IMagicApiService magicApiService)
        {
            _accountStore = accountStore;
            _dialogNavigationService = dialogNavigationService;
            _movementApiService = movementApiService;
            _notificationService = notificationService;
            _categoryApiService = categoryApiService;

            SelectMultpipleProductCommand = new DelegateCommand(ExecuteSelectMultpipleProductCommand);
            ResetCommand = new DelegateCommand(ExecuteResetCommand);

            // ObservesCanExecute re-queries CanCreateMovement whenever that property raises
            // PropertyChanged.
            CreateMovementCommand = new DelegateCommand(async () => await ExecuteCreateMovementCommand())
                .ObservesCanExecute(() => CanCreateMovement);

            // Steps run in sequence: products, food points, activation key, organization, then
            // categories. If one step throws, the remaining steps are skipped. For example, a
            // failure on the organization call leaves CallCenterId at 1 and _categories null.
            Task.Run(async () =>
            {
                var products = await productApiService.GetAllProducts();
                AllProducts = products;

                var foodPoints = await foodPointApiService.GetFoodPoints();

                FoodPoints = new ObservableCollection<FoodPoint>(foodPoints.Where(x => !x.IsCallCenter));

                // The main activation key is used only to look up the organization whose first
                // entry supplies CallCenterId.
                var key = await magicApiService.GetMainActivationKey();
                
                var info = await foodPointApiService.GetOrganization(key);

                var callCenterInfo = info.FirstOrDefault();

                if (callCenterInfo is not null)
                {
                    CallCenterId = callCenterInfo.Id;
                }

                var categories = await categoryApiService.GetCategoriesByIngredient(false, false);

                _categories = categories;

                // Only FoodPoints raises a change notification after the load. The other fields
                // are read later, when commands run.
                OnPropertyChanged(nameof(FoodPoints));
            }).ContinueWith(t => System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                System.Windows.MessageBox.Show(t.Exception?.GetBaseException().Message)),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task ExecuteCreateMovementCommand()
        {
            _dialogNavigationService.ShowDialog<WaitingViewModel>();

            try
            {
                var result = await CreateMovementInner();

                // When the API reports failure, the method returns with every field intact so the
                // user can retry; the finally block still closes the waiting dialog.
                if (!result) return;

                ResetValues();

                // The food point address and comment are captured before they are cleared, because
                // the print model needs them afterwards. Setting SelectedFoodPoint to null also
                // disables the create command.
                var foodPointTitle = SelectedFoodPoint.Address;
                var comment = Comment;

                SelectedFoodPoint = null;
                Comment = null;

                // Items are grouped by CategoryId, and each group's title comes from its first
                // item. For example, items in categories 2, 2 and 5 give two groups holding two
                // and one products. The query is deferred, so it reports the counts present when
                // it is enumerated.
                var categories = Items
                    .GroupBy(x => x.Entity.CategoryId)
                    .Select(x =>
                        new CategoryMin
                        {
                            Title = x.FirstOrDefault().Entity.CategoryTitle,
                            Products = x.Select(z => new ProductMin
                            {
                                Title = z.Entity.ProductTitle,
                                Count = z.Entity.Count,
                            }),
                        });

                PrintHelper.PrintMovement(new MovementPrintModel()
                {
                    Comment = comment,
                    Created = DateTime.Now,
                    Categories = categories,
                    FoodPointTitle = foodPointTitle,
                });

                // Counts are zeroed but the rows stay, so the same product list can be filled
                // again for the next movement.
                foreach (var item in Items)
                {
                    item.Entity.Count = 0;
                }

                _notificationService.ShowNotificationWhenCallCenterCreateMovement();
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                _dialogNavigationService.CloseDialog<Stores.ModalNavigationStore>();
            }
        }

        private async Task<bool> CreateMovementInner()
        {
            // New items carry only count and ArticulId. No item Id is set because the movement
            // does not exist yet.
            var items = Items.Select(x => new MovementItem
            {
                Count = x.Entity.Count,
                ProductId = x.Entity.ArticulId
            });

            // The call center is the sender and the selected food point is the getter. Created is
            // truncated to whole seconds by the string round trip.
            var request = new MovementRequest()
            {
                CallCenterComment = Comment,
                Movements = items,
                Getter = SelectedFoodPoint.Id,
                Sender = CallCenterId,
                Status = "created",
                Created = DateTimeOffset.Parse(DateTime.Now.ToString()).DateTime,
                MovementTypeString = "income",
            };

            var result = await _movementApiService.CreateMovement(request);

            return result;
        }

        /// <summary>
        /// Unlike ResetValues alone, this also empties the item list.
        /// </summary>
        private void ExecuteResetCommand()
        {
            ResetValues();

            Items.Clear();
        }

        private void ExecuteSelectMultpipleProductCommand()
        {
            _dialogNavigationService.ShowDialog<SelectMultipleProductsListViewModel, IEnumerable<Product>>(OnDialogClosed);
        }

        /// <summary>
        /// Callback of the multi-select dialog. A cancelled dialog adds nothing. Each chosen
        /// product becomes an item with no count set, and a product whose ArticulId is already
        /// listed is skipped rather than merged.
        /// </summary>
        private void OnDialogClosed(ModelDialogParameter<IEnumerable<Product>> parameter)
        {
            if (!parameter.IsSuccess) return;

            foreach (var product in parameter.Value)
            {
                MovementItemViewModel itemVm = new()
                {
                    ArticulId = product.ArticulId,
                    ProductTitle = product.Title,
                    ProductId = product.Id,
                    CategoryId = product.ProductCategoryId,
                    CategoryTitle = _categories
                    ?.FirstOrDefault(x => x.Id == product.ProductCategoryId)?.Title
                };

                var currentProduct = Items.FirstOrDefault(x => x.Entity.ArticulId == product.ArticulId);

                if (currentProduct is null)
                {
                    // The number shown is the list length plus one at the moment of adding. For
                    // example, a third item gets 3.
                    Items.Add(new NumerationModel<MovementItemViewModel>
                    {
                        Number = Items.Count + 1,
                        Entity = itemVm,
                    });
                }
            }
        }

        protected override void ExecuteCreateOrUpdateItemCommand()
        {
            // The edit path finds the row whose UniqueId equals EditableItemGuidId and throws if
            // none exists. It then overwrites the count instead of adding to it.
            if (IsEditing)
            {
                var model = Items.FirstOrDefault(x => x.Entity.UniqueId == EditableItemGuidId);

                if (model is null)
                    throw new ArgumentNullException("Can not find item whle updating call center order item");

                model.Entity.Count = EditableCount;
                model.Entity.ProductTitle = SelectedProduct.Title;
                model.Entity.ArticulId = SelectedProduct.Id;
            }
            else
            {
                MovementItemViewModel m = new()
                {
                    Count = EditableCount,
                    ArticulId = SelectedProduct.ArticulId,
                    ProductTitle = SelectedProduct.Title,
                    ProductId = SelectedProduct.Id,
                    CategoryId = SelectedProduct.ProductCategoryId,
                    CategoryTitle = _categories?.FirstOrDefault(x => x.Id == SelectedProduct.ProductCategoryId)?.Title
                };

                #region If already have that item
                // An entry for a product already listed is merged into the existing row by
                // ArticulId. For example, an existing count of 3 plus an entry of 2 gives 5, and
                // no new row is added.
                var exited = Items.FirstOrDefault(x => x.Entity.ArticulId == SelectedProduct.ArticulId);

                if (exited == null)
                {
                    var numerationModel = NumerationModel<MovementItemViewModel>.Create(m, Items.Count + 1);
                    Items.Add(numerationModel);
                }
                else exited.Entity.Count += EditableCount;
                #endregion
            }

            // Entry fields are cleared after both the edit and add paths, which readies the form
            // for the next product.
            ResetValues();
        }

        protected override void ExecuteDeleteCommand(NumerationModel<MovementItemViewModel> model)
        {
            Items.Remove(model);
            // Both enabling properties are re-raised so the bound commands refresh after the
            // removal.
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanCreateMovement));
        }

        protected override void ExecuteUpdateCommand(NumerationModel<MovementItemViewModel> model)
        {
        }

        /// <summary>
        /// Clears the product entry fields only, leaving the item list and the food point selection
        /// untouched.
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
