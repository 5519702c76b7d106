/*
 * Edits an existing ready-product movement. OnNavigatedTo keeps the list view model and movement
 * id, loads products, non-call-center outlets, categories and the movement in the background, then
 * fills rows, date, comment, receiving outlet and sender on the UI thread. Rows come from the
 * editor one product at a time or in bulk from a multi-product dialog, and are keyed by ArticulId
 * so a product sits in only one row. Saving sends the full row list as an update, prints a slip
 * grouped by category and clears the editor. Navigating back restores the list view model in the
 * layout and reloads it.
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
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class UpdateMovementReadyProductViewModel : CreateUpdateProductItemViewModelBase<MovementItemViewModel>
    {
        private readonly IProductApiService _productApiService;
        private readonly IMovementApiService _movementApiService;
        private readonly IFoodPointApiService _foodPointApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly ICategoryApiService _categoryApiService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Filled by OnNavigatedTo and used to look up category titles for new rows. Adding a row
        /// before it is loaded, or for a product whose category id is not in it, makes the Title
        /// read throw.
        /// </summary>
        private IEnumerable<ProductCategory> _categories;
        public MovementReadyProductsListViewModel FromNavigateViewModel { get; set; }
        /// <summary>
        /// Zero passes both checks, so a row with count 0 can be added; only a missing product or a
        /// negative count or price blocks it.
        /// </summary>
        public override bool CanCreateItem
        {
            get
            {
                if (SelectedProduct == null)
                {
                    return false;
                }
                if (EditableCount < 0D)
                {
                    return false;
                }
                else if (EditablePrice < 0D)
                {
                    return false;
                }
                return true;
            }
        }
        public ObservableCollection<FoodPoint> FoodPoints { get; set; }
        private FoodPoint _selectedFoodPoint;
        public FoodPoint SelectedFoodPoint
        {
            get => _selectedFoodPoint;
            set
            {
                SetProperty(ref _selectedFoodPoint, value);
                // CanSave is computed from SelectedFoodPoint, so raising it here lets SaveCommand,
                // which observes CanSave, re-evaluate its enabled state.
                OnPropertyChanged(nameof(CanSave));
            }
        }
        public int CallCenterId { get; set; }
        public string Comment { get; set; }
        public bool ShowSaveButton { get; private set; }
        public int MovementId { get; private set; }
        public bool CanSave => SelectedFoodPoint != null;
        public DelegateCommand NavigateBackCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ResetCommand { get; set; }
        public DelegateCommand SelectMultpipleProductCommand { get; set; }
        public UpdateMovementReadyProductViewModel(
            IProductApiService productApiService,
            IMovementApiService movementApiService,
            IFoodPointApiService foodPointApiService,
            IDialogNavigationService dialogNavigationService,
            ICategoryApiService categoryApiService,
            INotificationService notificationService)
        {
            _productApiService = productApiService;
            _movementApiService = movementApiService;
            _foodPointApiService = foodPointApiService;
            _dialogNavigationService = dialogNavigationService;
            _categoryApiService = categoryApiService;
            _notificationService = notificationService;
            // Shows the current time until OnNavigatedTo replaces it with the movement's own
            // Created.
            Created = DateTime.Now;
            SaveCommand = new DelegateCommand(async () => await ExecuteSaveCommand()).ObservesCanExecute(() => CanSave);
            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);
            ResetCommand = new DelegateCommand(ExecuteResetCommand);
            SelectMultpipleProductCommand = new DelegateCommand(ExecuteSelectMultpipleProductCommand);
        }

        private void ExecuteNavigateBackCommand()
        {
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
            // The reload is started on the thread pool and not awaited, so the view switches back
            // before the data returns.
            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }
        private async Task ExecuteSaveCommand()
        {
            // The whole current row list is sent, each row with its MovementItemId, so rows
            // removed in the editor are simply absent from the request.
            var requestMovements = Items.Select(x => new MovementItem
            {
                Count = x.Entity.Count,
                ProductId = x.Entity.ArticulId,
                Id = x.Entity.MovementItemId
            });
            // Status and type are fixed strings, and the sender comes from the loaded movement.
            // Created is the current local time formatted and parsed back with the current
            // culture's default format, which drops fractional seconds.
            var request = new MovementRequest
            {
                CallCenterComment = Comment,
                Movements = requestMovements,
                Getter = SelectedFoodPoint.Id,
                Sender = CallCenterId,
                Status = "created",
                Id = MovementId,
                Created = DateTimeOffset.Parse(DateTime.Now.ToString()).DateTime,
                MovementTypeString = "income"
            };
            try
            {
                var updateResult = await _movementApiService.UpdateMovement(request);
                // ErrorCode 1 is handled as the movement having been accepted already: the message
                // says it can no longer be changed, and the user goes back to the list without
                // printing or resetting.
                if (updateResult.ErrorCode == 1)
                {
                    System.Windows.Forms.MessageBox.Show("Данное перемещение уже было принято и не подлежит изменению");
                    ExecuteNavigateBackCommand();
                    return;
                }
                // The try covers both the update and the printing, so an exception in either shows
                // the same message and skips ResetValues.
                _notificationService.ShowNotificationWhenSuccess(null);
                // Rows are grouped by CategoryId, and each group takes its title from its first
                // row. Example: rows (category 3 "Bread", A ×2), (3, B ×1) and (5 "Cakes", C ×4)
                // print as Bread with A 2 and B 1, then Cakes with C 4.
                var movements = Items.GroupBy(x => x.Entity.CategoryId).Select(x => new CategoryMin
                {
                    Title = x.FirstOrDefault().Entity.CategoryTitle,
                    Products = x.Select(z => new ProductMin
                    {
                        Title = z.Entity.ProductTitle,
                        Count = z.Entity.Count
                    })
                });
                PrintHelper.PrintMovement(new MovementPrintModel
                {
                    Comment = Comment,
                    FoodPointTitle = SelectedFoodPoint?.Address,
                    Created = DateTime.Now,
                    Categories = movements
                });
                // Only the editor fields are cleared; the rows stay in place.
                ResetValues();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Не удалось сохранить или распечатать перемещение");
            }
        }
        private void ExecuteSelectMultpipleProductCommand()
        {
            _dialogNavigationService.ShowDialog<SelectMultipleProductsListViewModel, IEnumerable<Product>>(OnDialogClosed);
        }
        /// <summary>
        /// Runs only when the dialog reports success. Each chosen product not already listed is
        /// appended with the next number and no count assigned, so its Count keeps the view model's
        /// default. Products already present are skipped without changing their counts. Example:
        /// with three rows, two new picks become rows 4 and 5.
        /// </summary>
        private void OnDialogClosed(ModelDialogParameter<IEnumerable<Product>> parameter)
        {
            if (parameter.IsSuccess)
            {
                foreach (var product in parameter.Value)
                {
                    var productViewModel = new MovementItemViewModel
                    {
                        ArticulId = product.ArticulId,
                        ProductTitle = product.Title,
                        CategoryId = product.ProductCategoryId,
                        CategoryTitle = _categories.FirstOrDefault(x => x.Id == product.ProductCategoryId).Title
                    };
                    var exists = Items.FirstOrDefault(x => x.Entity.ArticulId == product.ArticulId);
                    if (exists == null)
                    {
                        Items.Add(new NumerationModel<MovementItemViewModel>
                        {
                            Number = Items.Count + 1,
                            Entity = productViewModel
                        });
                    }
                }
            }
        }
        private void ExecuteResetCommand()
        {
            // Drops every row, then clears the editor, which also refreshes CanCreateItem and
            // CanSave.
            Items.Clear();
            ResetValues();
        }
        /// <summary>
        /// An existing row for the same product is merged by adding to its count rather than
        /// replacing it: a row with count 3 and an EditableCount of 2 ends at 5. New rows are
        /// numbered one past the current row count.
        /// </summary>
        protected override void ExecuteCreateOrUpdateItemCommand()
        {
            var item = new MovementItemViewModel
            {
                Count = EditableCount,
                ArticulId = SelectedProduct.ArticulId,
                ProductTitle = SelectedProduct.Title,
                CategoryId = SelectedProduct.ProductCategoryId,
                CategoryTitle = _categories.FirstOrDefault(x => x.Id == SelectedProduct.ProductCategoryId).Title
            };
            // The lookup compares ArticulId with SelectedProduct.ArticulId, matching how the new
            // item is keyed.
            var exists = Items.FirstOrDefault(x => x.Entity.ArticulId == SelectedProduct.ArticulId);
            if (exists == null)
            {
                var model = NumerationModel<MovementItemViewModel>.Create(item, Items.Count + 1);
                Items.Add(model);
            }
            else
            {
                exists.Entity.Count += EditableCount;
            }
            ResetValues();
        }
        protected override void ExecuteDeleteCommand(NumerationModel<MovementItemViewModel> model)
        {
            Items.Remove(model);
            OnPropertyChanged("CanCreateItem");
            OnPropertyChanged("CanSave");
        }
        protected override void ExecuteUpdateCommand(NumerationModel<MovementItemViewModel> model)
        {
            // Loads a row into the editor. product is looked up by ArticulId against the row's
            // ArticulId; if nothing matches, reading Title throws.
            EditableItemGuidId = model.Entity.UniqueId;
            var product = AllProducts.FirstOrDefault(x => x.ArticulId == model.Entity.ArticulId);
            SelectedProduct = product;
            EditableCount = model.Entity.Count;
            AutoSuggestedTextBoxText = product.Title;
        }
        /// <summary>
        /// Loads run in sequence on the thread pool. Products come first because the continuation
        /// looks titles up in AllProducts; the movement comes last and becomes the task result. The
        /// continuation runs only when that task completes without fault or cancellation, so a
        /// failed load leaves the editor empty with no message. It is not bound to the UI thread,
        /// hence the dispatcher for bound state.
        /// </summary>
        public void OnNavigatedTo((int movementId, MovementReadyProductsListViewModel vm) item)
        {
            FromNavigateViewModel = item.vm;
            MovementId = item.movementId;
            Task.Run<MovementResponse>(async () =>
            {
                AllProducts = await _productApiService.GetAllProducts();
                var allPoints = await _foodPointApiService.GetFoodPoints();
                FoodPoints = new(allPoints.Where(x => !x.IsCallCenter));
                _categories = await _categoryApiService.GetCategoriesByIngredient(false, false);
                OnPropertyChanged(nameof(FoodPoints));
                return await _movementApiService.GetFoodPointMovement(MovementId);
            })
                .ContinueWith(t =>
                {
                    // Each built row takes its title from AllProducts by ArticulId; a product
                    // missing from that list leaves the title null.
                    var models = MovementItemViewModel.BuildIn(t.Result.Movements, m => m.ProductTitle = AllProducts.FirstOrDefault(x => x.ArticulId == m.ArticulId)?.Title);
                    var numerables = NumerationModel<MovementItemViewModel>.Build(models);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Items = new(numerables);
                        Created = t.Result.Created;
                        Comment = t.Result.CallCenterComment;
                        // If the movement's Getter is not among the loaded outlets, no outlet is
                        // selected and Save stays disabled.
                        SelectedFoodPoint = FoodPoints.FirstOrDefault(x => x.Id == t.Result.Getter);
                        CallCenterId = t.Result.Sender;
                        OnPropertyChanged(nameof(ShowSaveButton));
                        OnPropertyChanged(nameof(Comment));
                    });
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }
        /// <summary>
        /// Clears the product picker and count and forgets which row was being edited, then raises
        /// CanCreateItem and CanSave so bound controls re-evaluate.
        /// </summary>
        private void ResetValues()
        {
            AutoSuggestedTextBoxText = string.Empty;
            SelectedProduct = null;
            EditableCount = 0D;
            EditableItemGuidId = null;
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanSave));
        }
    }
}
