/*
 * Lists ingredient write-offs page by page for a date range and lets the user add or delete
 * entries. Initialize fetches one page with PaginationHelper's page settings and replaces
 * Collection and the item count on the UI thread. The create dialog callback and a successful
 * delete both call it again, so the list reflects the change. Deletion asks for confirmation first
 * and sends the current account's id along with the entry id.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels.Common;
using TelviDor.WPF.State.Accounts;

namespace TelviDor.WPF.ViewModels
{
    public class IngredientsWriteoffListViewModel : ItemsListViewModelBase2<IngredientWriteoffDto>
    {
        private readonly IAccountStore _accountStore;
        private readonly IIngredientWriteoffApiService _ingredientWriteoffApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        public DateTimeFilter DateTimeFilter { get; set; }
        public IngredientsWriteoffListViewModel(IAccountStore accountStore, IIngredientWriteoffApiService ingredientWriteoffApiService, IDialogNavigationService dialogNavigationService)
        {
            _accountStore = accountStore;
            _ingredientWriteoffApiService = ingredientWriteoffApiService;
            _dialogNavigationService = dialogNavigationService;

            // Starts with DateTimeFilter's default range.
            DateTimeFilter = new DateTimeFilter();
            // Not awaited: the constructor returns while the first page is still loading.
            Initialize();
        }

        public override void ExecuteCreateCommand()
        {
            // Opens the write-off dialog and reloads the list only when the dialog reports
            // success.
            _dialogNavigationService.ShowDialog<CreateIngredientWriteoffViewModel, bool>(callback =>
            {
                if (callback.IsSuccess)
                {
                    Initialize();
                }
            });
        }

        public override async Task ExecuteDeleteCommand(IngredientWriteoffDto model)
        {
            var result = MessageBox.Show(Resources.AreYouSureToDeleteTheEntry, Resources.Deleting, MessageBoxButton.YesNo, MessageBoxImage.Information);
            // Only an explicit No aborts; the box offers just Yes and No.
            if (result == MessageBoxResult.No)
            {
                return;
            }
            try
            {
                var isSuccess = await _ingredientWriteoffApiService.Delete(model.Id, _accountStore.CurrentAccount.Id);
                if (isSuccess)
                {
                    await Initialize();
                }
            }
            catch (Exception ex)
            {
                // Service errors are shown to the user instead of propagating out of the command.
                MessageBox.Show(ex.Message);
            }
        }

        public override void ExecuteUpdateCommand(IngredientWriteoffDto model)
        {
        }
            
        public override async Task Initialize()
        {
            var dto = await _ingredientWriteoffApiService.GetIngredientsWriteoff(DateTimeFilter.FromDate, DateTimeFilter.ToDate, PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage);

            // A null response leaves the current page and count unchanged.
            if (dto == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<IngredientWriteoffDto>(dto.Items);

                PaginationHelper.ItemsCount = dto.ItemsCount;
            });
        }
    }
}
