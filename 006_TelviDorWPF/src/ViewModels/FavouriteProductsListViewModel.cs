/*
 * Shows the favourite products as a list page and lets the user add, edit and delete them. The
 * list is filled from the API client when the view model is built, and again after each successful
 * create, update or delete. Create and update go through a modal dialog whose result callback
 * decides whether to reload. Delete asks for confirmation first, then calls the API. CanCRUD and
 * the page identity members expose settings and metadata that the hosting navigation reads.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Shared;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class FavouriteProductsListViewModel : ItemsListViewModelBase2<FavouireProductDto>, ISettingNavigationViewModel
    {
        private readonly IApiClient _apiClient;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly GlobalApplicationSettingStore _applicationGlobalSettingStore;

        /// <summary>
        /// Read from the shared settings store on every access, so it follows the store's current
        /// value instead of a copy taken at construction.
        /// </summary>
        public bool CanCRUD => _applicationGlobalSettingStore.CanCreateUpdateDeleteEntity;

        public FavouriteProductsListViewModel(IApiClient apiClient, IDialogNavigationService dialogNavigationService,
            GlobalApplicationSettingStore applicationGlobalSettingStore)
        {
            _apiClient = apiClient;
            _dialogNavigationService = dialogNavigationService;
            // Created before Initialize runs, because Initialize clears and refills this instance.
            Collection = new ObservableCollection<FavouireProductDto>();

            _applicationGlobalSettingStore = applicationGlobalSettingStore;

            // The returned task is not awaited, so the constructor returns before the list is
            // loaded.
            Initialize();
        }

        public string PageId => "FD33D253-D3CA-490F-BC1B-DAE046B7D82A";

        public string PageTitle => WPF.Properties.Resources.FavouriteProducts;

        public override void ExecuteCreateCommand()
        {
            // Passing null as the model opens the shared create/update dialog in create mode;
            // ExecuteUpdateCommand passes the selected item instead.
            _dialogNavigationService.ShowDialog<CreateUpdateFavouirteProductViewModel, FavouireProductDto>(null, c =>
            {
                if (c.IsSuccess)
                {
                    Initialize();
                }
            });
        }

        public override async Task ExecuteDeleteCommand(FavouireProductDto model)
        {
            var result = MessageBox.Show(WPF.Properties.Resources.AreYouSureToDeleteTheEntry, WPF.Properties.Resources.Deleting, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            // Only an explicit No stops here; any other result goes on to the delete.
            if (result == MessageBoxResult.No)
            {
                return;
            }

            try
            {
                var response = await _apiClient.DeleteFavouirteProduct(model.Id);
                // If the response is unsuccessful, the list is left as it was and no message is
                // shown.
                if (response.IsSuccess)
                {
                    await Initialize();
                }
            }
            catch (Exception e)
            {
                // Catches failures both from the delete call and from the reload that follows it.
                _ = MessageBox.Show(e.Message);
            }
        }

        public override void ExecuteUpdateCommand(FavouireProductDto model)
        {
            _dialogNavigationService.ShowDialog<CreateUpdateFavouirteProductViewModel, FavouireProductDto>(model, c =>
            {
                if (c.IsSuccess)
                {
                    Initialize();
                }
            });
        }

        public override async Task Initialize()
        {
            var collections = await _apiClient.GetAllFavouirteProducts();
            // A null result keeps the existing items instead of emptying the list.
            if(collections is null)
            {
                return;
            }

            // The existing instance is cleared and refilled rather than replaced, so bindings to
            // Collection stay attached.
            Collection.Clear();
            Collection.AddRange(collections);
        }
    }
}
