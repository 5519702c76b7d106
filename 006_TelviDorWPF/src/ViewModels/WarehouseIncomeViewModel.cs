/*
 * Builds one warehouse income document as a numbered list of ingredient rows and sends it to the
 * income API. Rows come from the editor fields (selected ingredient, count, price) or from a
 * multi-ingredient dialog, and adding an ingredient already in the list merges into its row
 * instead of duplicating it. Deleting drops rows that have no IncomeItemId and marks saved rows
 * with Count -1, so they stay in the list. Capitalizing builds an IncomeDto on the calling thread,
 * submits it on a background task and clears the form on success; resets always run on the UI
 * dispatcher. Providers load once after construction, with a "without provider" entry placed
 * first.
 */
using TelviDor.Domain.Exceptions;
using TelviDor.Shared.DTO;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.API.Interfaces;
using TelviDor.WPF.State.Accounts;
using System.Security.Cryptography;
using System.Web;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Extensions;
using TelviDor.Domain.Entities.DTO;
using TelviDor.WPF.Extenstions;

namespace TelviDor.WPF.ViewModels
{
    public class WarehouseIncomeViewModel : CreateUpdateItemsListViewModelBase<IncomeItemViewModel>
    {
        private readonly IApplicationVisibilityController _applicationVisibilityController;
        private readonly IIncomeApiService _incomeApiService;
        private readonly IAccountStore _accounstore;
        private readonly IIngredientApiSerivce _ingredientApiSerivce;
        private readonly Dialog.IDialogNavigationService _dialogNavigationService;
        private readonly IProviderApiService _providerApiService;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// True only while the application's synchronization type is Online.
        /// </summary>
        public bool CanCRUD => _applicationVisibilityController.ApplicationSynchronizationType == Shared.Enumerations.SynchronizationType.Online;
        /// <summary>
        /// Requires a selected ingredient and non-negative count and price, so a count or price of
        /// 0 still passes.
        /// </summary>
        public override bool CanCreateItem
        {
            get
            {
                if (SelectedIngredient is null)
                {
                    return false;
                }
                else if (EditableCount < 0)
                {
                    return false;
                }
                else if (EditablePrice < 0)
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Stops a second capitalize call while one is in flight; it is set back to false in the
        /// finally block.
        /// </summary>
        public bool IsRunning { get; set; }
        public ObservableCollection<ProviderDto> Providers { get; set; }
        public ProviderDto SelectedProvider { get; set; }
        /// <summary>
        /// Read from the current account on each access, so rows are stamped with whoever is logged
        /// in at that moment.
        /// </summary>
        public int WorkerId => _accounstore.CurrentAccount.Id;
        /// <summary>
        /// Rows marked deleted (Count -1) stay in Items, so they still count here.
        /// </summary>
        public bool CanSaveIncome
        {
            get
            {
                return Items.Count > 0;
            }
        }
        /// <summary>
        /// Formatted without zero padding, so 9:05 gives "9:5"; CreateModel combines it with the
        /// date part of Created.
        /// </summary>
        public string CreatedTime { get; set; } = DateTime.Now.TimeOfDay.Hours + ":" + DateTime.Now.TimeOfDay.Minutes;
        public Prism.Commands.DelegateCommand ResetCommand { get; set; }
        public Prism.Commands.DelegateCommand CapitalizeToWarehouseCommand { get; set; }
        public Prism.Commands.DelegateCommand SelectMultpipleProductCommand { get; set; }

        public WarehouseIncomeViewModel(IApplicationVisibilityController applicationVisibilityController, IIncomeApiService incomeApiService, IAccountStore accounstore, IIngredientApiSerivce ingredientApiSerivce, Dialog.IDialogNavigationService dialogNavigationService, IProviderApiService providerApiService, INotificationService notificationService)
        {
            _applicationVisibilityController = applicationVisibilityController;
            _incomeApiService = incomeApiService;
            _accounstore = accounstore;
            _ingredientApiSerivce = ingredientApiSerivce;
            _dialogNavigationService = dialogNavigationService;
            _providerApiService = providerApiService;
            _notificationService = notificationService;
            Created = DateTime.Now;
            Providers = new ObservableCollection<ProviderDto>();
            ResetCommand = new Prism.Commands.DelegateCommand(ExecuteResetCommand);
            // The command re-queries CanSaveIncome only when that property change is raised, which
            // is why add, delete and reset raise it by hand.
            CapitalizeToWarehouseCommand = new Prism.Commands.DelegateCommand(ExecuteCapitalizeToWarehouseCommand).ObservesCanExecute(() => CanSaveIncome);
            SelectMultpipleProductCommand = new Prism.Commands.DelegateCommand(ExecuteSelectMultpipleProductCommand);

            // Not awaited, so Providers fill in after the constructor has returned.
            Initialize();
        }

        private void ExecuteSelectMultpipleProductCommand()
        {
            _dialogNavigationService.ShowDialog<SelectMultipleIngredientsViewModel, Models.SelectIngredientAndSemiProductParam>(null, callback =>
            {
                if (!callback.IsSuccess)
                {
                    return;
                }

                foreach (var ingredient in callback.Value.IngredientAndSemiProductItems)
                {
                    // Rows are matched by ingredient id: a new ingredient gets a row, a row marked
                    // deleted is revived with count 0, and any other existing row keeps its count.
                    var exist = Items.FirstOrDefault(x => x.Entity.IngredientId == ingredient.Id);
                    if (exist is null)
                    {
                        // Number is the next 1-based position, e.g. 3 rows give Number 4.
                        Items.Add(new Models.Infrastructure.NumerationModel<IncomeItemViewModel>()
                        {
                            Entity = new IncomeItemViewModel()
                            {
                                IngredientId = ingredient.Id,
                                Title = ingredient.Title,
                                UnitType = ingredient.UnitType,
                                WorkerId = WorkerId
                            },
                            Number = Items.Count + 1
                        });
                    }
                    else
                    {
                        if (exist.Entity.Count == -1)
                        {
                            exist.Entity.Count = 0;
                        }
                    }
                }
                OnPropertyChanged(nameof(CanSaveIncome));
            });
        }

        private void ExecuteCapitalizeToWarehouseCommand()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            // The DTO is built before Task.Run, so it reflects Items as they were when the command
            // ran.
            var model = CreateModel();

            Task.Run(async () =>
            {
                try
                {
                    var result = await _incomeApiService.CapitalizeIncomeToWarehouse(model);
                    if (result.IsSuccess)
                    {
                        _notificationService.ShowNotificationWhenIncomeCapitalized();
                        // Runs on a thread-pool thread here; ExecuteResetCommand marshals to the
                        // dispatcher itself.
                        ExecuteResetCommand();
                    }
                    else
                    {
                        // A failed result carries an error code that is turned into a message and
                        // shown with the value 5 passed to the notification service.
                        var errorMesage = Models.ErrorContainer.GetErrorMessage(result.ErrorCode);
                        _notificationService.ShowNotificationWhenError(errorMesage, 5);
                    }
                }
                catch (Exception ex)
                {
                    _notificationService.ShowNotificationWhenError(ex.Message, 5);
                }
                finally
                {
                    IsRunning = false;
                }
            });
        }

        private void ExecuteResetCommand()
        {
            // Items is a bound collection, so it is cleared on the UI thread whether the caller is
            // the UI or the background save.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Items.Clear();
                Created = DateTime.Now;
                ResetValues();
            });
        }
        protected override void ExecuteCreateOrUpdateItemCommand()
        {
            if (IsEditing)
            {
                // When editing, the row is found by its UniqueId; if it has disappeared, an
                // exception is thrown.
                var item = Items.FirstOrDefault(x => x.Entity.UniqueId == EditableItemGuidId);
                if (item is null)
                {
                    throw new ArgumentNullException("Can not find item whle updating incomeitem");
                }
                // Editing overwrites count and price rather than adding to them, and it can move
                // the row to another ingredient.
                item.Entity.Count = EditableCount;
                item.Entity.Price = EditablePrice;
                item.Entity.Title = SelectedIngredient.Title;
                item.Entity.IngredientId = SelectedIngredient.Id;
            }
            else
            {
                var newItem = new IncomeItemViewModel()
                {
                    Count = EditableCount,
                    Price = EditablePrice,
                    IngredientId = SelectedIngredient.Id,
                    Title = SelectedIngredient.Title,
                    UnitType = UnitType
                };
                // Adding an ingredient that is already listed adds to that row's count, e.g. 3
                // plus 2 gives 5.
                var exist = Items.FirstOrDefault(x => x.Entity.IngredientId == SelectedIngredient.Id);
                if (exist is null)
                {
                    var model = Models.Infrastructure.NumerationModel<IncomeItemViewModel>.Create(newItem, Items.Count + 1);
                    Items.Add(model);
                }
                else
                {
                    // Adding to a line marked deleted (Count -1) starts again from 0, so 2 more
                    // gives 2.
                    exist.Entity.Count = (exist.Entity.Count == -1 ? 0 : exist.Entity.Count) + EditableCount;
                }
            }
            ResetValues();
        }
        /// <summary>
        /// A row with IncomeItemId 0 has not been saved, so it is removed outright; the other rows
        /// keep their Number values.
        /// </summary>
        protected override void ExecuteDeleteCommand(Models.Infrastructure.NumerationModel<IncomeItemViewModel> model)
        {
            if (model.Entity.IncomeItemId == 0)
            {
                Items.Remove(model);
            }
            else
            {
                // A saved row is kept with Count -1 so it is still sent in IncomeItems.
                model.Entity.Count = -1;
            }
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanSaveIncome));
        }
        private async Task Initialize()
        {
            var providersResult = await _providerApiService.GetAllProviders();
            // The placeholder gets only a name from resources, so its Id keeps its default value.
            Providers.Add(new ProviderDto()
            {
                ProviderName = Properties.Resources.WithoutProvider
            });
            Providers.AddRange(providersResult);
            SelectedProvider = Providers.FirstOrDefault();
            // SelectedProvider is a plain auto-property, so the change must be raised here for the
            // binding to see it.
            OnPropertyChanged(nameof(SelectedProvider));
        }

        private IncomeDto CreateModel()
        {
            // Seconds are zeroed, so "14:30" on Created's date gives that day at 14:30:00.
            var concreteTime = Models.Infrastructure.DateTimeFilter.ParseString(CreatedTime);
            var model = new IncomeDto()
            {
                WorkerId = WorkerId,
                Created = new DateTime(Created.Year, Created.Month, Created.Day, concreteTime.Hours, concreteTime.Minutes, 0),
                ProviderId = SelectedProvider?.Id,
                Title = this.Title,
                IncomeItems = IncomeItemViewModel.BuildOut(Items.Select(x => x.Entity), (item) =>
                {
                    // Rows from the editor are created without a WorkerId, so any row still at 0
                    // gets the current worker before sending.
                    if (item.WorkerId == 0)
                    {
                        item.WorkerId = WorkerId;
                    }
                }).ToArray()
            };
            return model;
        }
        /// <summary>
        /// Clears the editor and nulls EditableItemGuidId, which ends any edit; CanCreateItem then
        /// reads false because no ingredient is selected.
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
        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void ExecuteUpdateCommand(Models.Infrastructure.NumerationModel<IncomeItemViewModel> model)
        {
        }
    }
}
