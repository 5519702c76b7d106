/*
 * Lists recipes page by page and opens dialogs to create, edit, view or attach products to them.
 * The create, edit and detail dialogs reload the list through ReloadIfSuccess. Deletion asks for
 * confirmation, calls the API and reloads on success. Initialize fetches the current page using
 * PaginationHelper and SearchingString, then swaps the collection on the UI thread.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class RecipesListViewModel : ItemsListViewModelBase2<RecipeDto>
    {
        // dependencies

        private readonly IRecipeApiService _recipeApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IApplicationVisibilityController _applicationVisibilityController;

        /// <summary>
        /// True only when the application's synchronization type is Offline.
        /// </summary>
        public bool CanCRUD => _applicationVisibilityController.ApplicationSynchronizationType == Shared.Enumerations.SynchronizationType.Offline;
        
        public DelegateCommand? AttachProductToRecipeCommand { get; set; }
        public DelegateCommand<RecipeDto?>? DetailCommand { get; set; }

        public RecipesListViewModel(
            IRecipeApiService recipeApiService,
            IDialogNavigationService dialogNavigationService,
            IApplicationVisibilityController applicationVisibilityController)
        {
            AttachProductToRecipeCommand = new DelegateCommand(ExecuteAttachProductToRecipeCommand);
            DetailCommand = new DelegateCommand<RecipeDto?>(ExecuteDetailCommand);
            _recipeApiService = recipeApiService;
            _dialogNavigationService = dialogNavigationService;
            _applicationVisibilityController = applicationVisibilityController;
            // Starts loading the first page without awaiting it, so the constructor returns before
            // the data arrives.
            Initialize();
        }

        private void ExecuteDetailCommand(RecipeDto model)
        {
            _dialogNavigationService.ShowDialog<RecipeDetailViewModel, RecipeDto>(model, ReloadIfSuccess);
        }

        private void ExecuteAttachProductToRecipeCommand()
        {
            _dialogNavigationService.ShowDialog<AttachProductToRecipeViewModel>();
        }

        public override void ExecuteCreateCommand()
        {
            // Passing null opens the recipe dialog in create mode.
            _dialogNavigationService.ShowDialog<CreateUpdateRecipeViewModel, RecipeDto>(null, ReloadIfSuccess);
        }

        public override void ExecuteUpdateCommand(RecipeDto model)
        {
            // Passing the row opens the same dialog in edit mode, where it fetches the full recipe
            // by Id.
            _dialogNavigationService.ShowDialog<CreateUpdateRecipeViewModel, RecipeDto>(model, ReloadIfSuccess);
        }

        public override async Task ExecuteDeleteCommand(RecipeDto model)
        {
            // Answering No aborts the deletion before any API call is made.
            if (MessageBox.Show(
                Resources.AreYouSureToDeleteTheEntry,
                Resources.Deleting,
                MessageBoxButton.YesNo,
                MessageBoxImage.Asterisk) == MessageBoxResult.No)
                return;
            try
            {
                var isSuccess = await _recipeApiService.Delete(model.Id);
                // Reports the outcome either way, and refetches the page only when deletion
                // succeeded.
                OnModelDeletedEventHandler(isSuccess);
                if (isSuccess)
                    await Initialize();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override async Task Initialize()
        {
            var items = await _recipeApiService.Get(
                PaginationHelper.CurrentPage,
                PaginationHelper.ItemsPerPage,
                SearchingString);

            // A null response leaves the current collection and count as they were.
            if (items == null)
            {
                return;
            }

            // The collection and the total count are replaced on the UI dispatcher because this
            // method can finish on another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<RecipeDto>(items.Items);
                PaginationHelper.ItemsCount = items.ItemsCount;
            });
        }
    }
}
