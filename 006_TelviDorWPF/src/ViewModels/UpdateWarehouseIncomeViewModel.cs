/*
 * Edits the items of an existing warehouse income and posts the result back to stock. The list
 * view model calls OnNavigatedTo with an income id and itself; the income is fetched in the
 * background, and its items are wrapped as numbered rows and set on the UI thread. The user then
 * adds, edits or deletes rows through the editable fields: a new row for an ingredient already in
 * the list adds to that row's count, and deleting a stored row only marks it with count -1. Both
 * save commands build an IncomeDto from every row and send it to
 * CapitalizeExistedIncomeToWarehouse. On success they return to the list, reload it and show a
 * notification.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Common;
using TelviDor.WPF.Controls;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using Prism.Commands;
using Prism.Navigation;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class UpdateWarehouseIncomeViewModel : CreateUpdateItemsListViewModelBase<IncomeItemViewModel>, INavigationTarget<(int id,WarehouseIncomesListViewModel viewModel)>
    {
        #region dependency injection

        private readonly IIncomeApiService _incomeApiService;
        private readonly IAccountStore _accounstore;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IIngredientApiSerivce _igredientApiSerivce;
        private readonly INotificationService _notificationService;

        #endregion dependency injection

        #region properties

        /// <summary>
        /// The list view model that opened this one, set in OnNavigatedTo.
        /// ExecuteNavigateBackCommand dereferences it, so navigating back before OnNavigatedTo has
        /// run throws.
        /// </summary>
        public WarehouseIncomesListViewModel FromNavigateViewModel
        {
            get;set;
        }

        /// <summary>
        /// Zero is allowed for count and price; only a missing ingredient or a negative value
        /// blocks the command. For example, an ingredient with count 0 and price 0 passes, while
        /// count -1 does not.
        /// </summary>
        public override bool CanCreateItem 
        { 
            get {
                if (SelectedIngredient == null) return false;
                if (EditableCount < 0) return false;
                if (EditablePrice < 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Set only by OnNavigatedTo. It becomes the Id of the saved IncomeDto and the IncomeId of
        /// newly added rows.
        /// </summary>
        public int IncomeId
        {
            get; private set;
        }

        /// <summary>
        /// Read from the current account on every access, so it reflects whoever is logged in at
        /// save time.
        /// </summary>
        public int WorkerId => _accounstore.CurrentAccount.Id;

        /// <summary>
        /// Rows marked deleted (count -1) and rows with count 0 do not count. For example, rows
        /// with counts -1 and 0 give false, while adding one row with count 2 makes it true.
        /// </summary>
        public bool CanSaveIncome
        {
            get {
                if (Items.Count > 0)
                    return Items.Any(x => x.Entity.Count > 0);
                else return false;
            }
        }

        public DelegateCommand NavigateBackCommand 
        { 
            get ; set; 
        }

        public DelegateCommand SaveIncomeCommand
        { 
            get ; set ; 
        }
        public DelegateCommand ResetCommand 
        { 
            get ; set; 
        }
        public DelegateCommand CapitalizeToWarehouseCommand 
        { 
            get ; set ; 
        }

        public DelegateCommand SelectMultpipleProductCommand
        {
            get; set;
        }

        #endregion properties

        public UpdateWarehouseIncomeViewModel(IIncomeApiService incomeApiService,
            IAccountStore accounstore,
            IDialogNavigationService dialogNavigationService,
            IIngredientApiSerivce igredientApiSerivce,
            INotificationService notificationService) 
        {
            _incomeApiService = incomeApiService;
            _accounstore = accounstore;
            _dialogNavigationService = dialogNavigationService;
            _igredientApiSerivce = igredientApiSerivce;
            _notificationService = notificationService;

            NavigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand);
            ResetCommand = new DelegateCommand(ExecuteResetCommand);
            // Edits of an existing delivery are saved by posting it to stock again.
            SaveIncomeCommand = new DelegateCommand(ExecuteCapitalizeToWarehouseCommand);
            // Shares its handler with SaveIncomeCommand, so both commands send the same request.
            CapitalizeToWarehouseCommand = new DelegateCommand(ExecuteCapitalizeToWarehouseCommand);
            SelectMultpipleProductCommand = new DelegateCommand(ExecuteSelectMultpipleProductCommand);

            // A placeholder until the loaded income's own creation date replaces it in
            // OnNavigatedTo.
            Created = DateTime.Now;
            Task.Run(Initialize);
        }

        private void ExecuteSelectMultpipleProductCommand()
        {
        }

        /// <summary>
        /// Puts the list view model back as the layout's content and reloads the list on the thread
        /// pool without waiting. It is also called from the background task after a successful
        /// save.
        /// </summary>
        private void ExecuteNavigateBackCommand()
        {
            FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
            Task.Run(FromNavigateViewModel.Initialize).ConfigureAwait(false);
        }

        private void ExecuteCapitalizeToWarehouseCommand()
        {
            // The dto is built on the calling thread before the task starts, so it captures the
            // rows as they are when the command runs.
            var model = CreateModel();
            Task.Run(async () => 
            {
                // A false result does nothing: the view stays open and no notification is shown.
                if(await _incomeApiService.CapitalizeExistedIncomeToWarehouse(model))
                {
                    ExecuteNavigateBackCommand();
                    _notificationService.ShowNotificationWhenIncomeCapitalized();
                }
            });
        }

        private void ExecuteResetCommand()
        {
            // Clears all rows, including those loaded from the stored income, not only rows added
            // in this session.
            Items.Clear();
            Created = DateTime.Now;
            ResetValues();
        }

        protected override void ExecuteCreateOrUpdateItemCommand()
        {
            if (IsEditing)
            {
                // Rows are matched by the UniqueId that ExecuteUpdateCommand stored in
                // EditableItemGuidId. If no row matches, an exception is thrown.
                var editedItem = Items.FirstOrDefault(x => x.Entity.UniqueId == EditableItemGuidId);
                if (editedItem == null) throw new ArgumentNullException("Can not find item whle updating incomeitem");
                // The count is overwritten here, not added. The ingredient may also be switched,
                // since the title and id are replaced.
                editedItem.Entity.Count = EditableCount;
                editedItem.Entity.Price = EditablePrice;
                editedItem.Entity.Title = SelectedIngredient.Title;
                editedItem.Entity.IngredientId = SelectedIngredient.Id;
            }
            else
            {
                var viewModel = new IncomeItemViewModel()
                {
                    Count = EditableCount,
                    Price = EditablePrice,
                    IngredientId = SelectedIngredient.Id,
                    Title = SelectedIngredient.Title,
                    IncomeId = IncomeId,
                    WorkerId = WorkerId,
                    UnitType = UnitType
                };

                // A second entry for the same ingredient merges into the existing row, and the new
                // entry's price is dropped. For example, an existing count of 5 plus 3 gives 8. If
                // the row was marked deleted (count -1), its count becomes 3, which restores it.
                var exsitModel = Items.FirstOrDefault(x => x.Entity.IngredientId == SelectedIngredient.Id);
                if(exsitModel == null)
                {
                    // Row numbers continue from the current count; with 3 rows the new row gets
                    // number 4.
                    var numerationModel = NumerationModel<IncomeItemViewModel>.Create(viewModel, Items.Count + 1);
                    Items.Add(numerationModel);
                }
                else
                {
                    if (exsitModel.Entity.Count < 0) exsitModel.Entity.Count = EditableCount;
                    else exsitModel.Entity.Count += EditableCount;
                }
            }
            ResetValues();
        }

        protected override void ExecuteDeleteCommand(NumerationModel<IncomeItemViewModel> model)
        {
            // An IncomeItemId of 0 means the row has not been stored yet, so it is simply removed.
            // Stored rows stay in the list with count -1: CreateModel still sends them, and
            // CanSaveIncome ignores them.
            if (model.Entity.IncomeItemId == 0)
            {
                Items.Remove(model);
            }
            else
            {
                model.Entity.Count = -1;
            }
            // Both flags are computed getters, so their change has to be raised by hand.
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanSaveIncome));
        }

        protected override void ExecuteUpdateCommand(NumerationModel<IncomeItemViewModel> model)
        {
            // The row's UniqueId is kept so that the next create-or-update finds this row again.
            EditableItemGuidId = model.Entity.UniqueId;
            var ingredient = AllIngredients.FirstOrDefault(x => x.Id == model.Entity.IngredientId);
            SelectedIngredient = ingredient;
            // For a row marked deleted this loads -1, which makes CanCreateItem false until a
            // non-negative count is entered.
            EditableCount = model.Entity.Count;
            EditablePrice = model.Entity.Price;
            // The item's ingredient may be missing from the ingredient list; the item's own
            // title is shown then.
            AutoSuggestedTextBoxText = ingredient?.Title ?? model.Entity.Title;
        }

        private async Task Initialize()
        {

        }

        /// <summary>
        /// Every row goes into the dto, marked-deleted ones included. The callback fills WorkerId
        /// only where it is 0, so stored rows keep their original worker.
        /// </summary>
        private IncomeDto CreateModel() => new IncomeDto()
        {
            Id = IncomeId,
            WorkerId = WorkerId,
            Title = Title,
            IncomeItems = IncomeItemViewModel.BuildOut(Items.Select(x => x.Entity)
                                                            , item =>
                                                            {
                                                                if (item.WorkerId == 0) item.WorkerId = WorkerId;
                                                            })
                                                            .ToArray()
        };

        public void OnNavigatedTo((int id, WarehouseIncomesListViewModel viewModel) item)
        {
            FromNavigateViewModel = item.viewModel;
            IncomeId = item.id;
            // The continuation runs only if the fetch completes. If it faults or is cancelled, the
            // view keeps its empty or previous state. The rows are built off the UI thread, and
            // only the bound properties are assigned through the dispatcher.
            Task.Run(async () => await _incomeApiService.GetIncome(IncomeId))
                .ContinueWith(t => 
                {
                    var incomeViewModelCollection = IncomeItemViewModel.BuildIn(t.Result.IncomeItems);
                    var numerationCollection = NumerationModel<IncomeItemViewModel>.Build(incomeViewModelCollection);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Title = t.Result.Title;
                        // Assigns a new collection instead of filling the old one, so bindings
                        // pick it up through the property change.
                        Items = new System.Collections.ObjectModel.ObservableCollection<NumerationModel<IncomeItemViewModel>>(numerationCollection);
                        Created = t.Result.Created;
                    });
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Clears the editor fields, and setting EditableItemGuidId to null drops the link to the
        /// row being edited. It then raises the computed flags, which depend on these values.
        /// </summary>
        private void ResetValues()
        {
            AutoSuggestedTextBoxText = string.Empty;
            SelectedIngredient = null;
            EditableCount = 0;
            EditableItemGuidId = null;
            EditablePrice = 0;

            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanSaveIncome));
        }
    }
}
