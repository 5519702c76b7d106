/*
 * Shows a paged, searchable product list filtered by category and opens dialogs to create, update,
 * sync or add a recipe. Initialize fetches the current page for the selected category and search
 * text, loads the category list only once, and applies both on the UI dispatcher. The constructor,
 * category changes, recipe creation, successful dialogs and deletions all reload through
 * Initialize. The application's synchronization type decides whether full editing or the sync
 * button is offered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels;

public class ProductsListViewModel : ItemsListViewModelBase2<ProductViewDto>
{
    private readonly IProductApiService _productApiService;
    private readonly ICategoryApiService _categoryApiService;
    private readonly IDialogNavigationService _dialogNavigationService;
    private readonly IApplicationVisibilityController _applicationVisibilityController;

    /// <summary>
    /// Stays null until the first Initialize that gets a non-null product response, and acts as the
    /// flag that categories were already loaded.
    /// </summary>
    private List<ProductCategory> _categories;
    /// <summary>
    /// True only under the Default synchronization type, and it picks which update dialog opens.
    /// </summary>
    public bool CanCRUD => _applicationVisibilityController.ApplicationSynchronizationType == SynchronizationType.Default;
    /// <summary>
    /// True for the Call type or whenever the controller's IsDefault is false, so it can be true
    /// alongside CanCRUD.
    /// </summary>
    public bool ShowSyncButton => _applicationVisibilityController.ApplicationSynchronizationType == SynchronizationType.Call || !_applicationVisibilityController.IsDefault;
    public IEnumerable<ProductCategory> Categories => _categories;

    private ProductCategory _selectedCategory;
    public ProductCategory SelectedCategory
    {
        get => _selectedCategory;
        // A new selection runs OnCategoryChanged, which reloads the list for that category.
        set => SetProperty(ref _selectedCategory, value, OnCategoryChanged);
    }
    
    public DelegateCommand SyncCommand { get; set; }
    public DelegateCommand<ProductViewDto> CreateRecipeCommand{ get; set; }

    public ProductsListViewModel(IProductApiService productApiService,
        ICategoryApiService categoryApiService,
        IDialogNavigationService dialogNavigationService, 
        IApplicationVisibilityController applicationVisibilityController)
    {
        _productApiService = productApiService;
        _categoryApiService = categoryApiService;
        _dialogNavigationService = dialogNavigationService;
        _applicationVisibilityController = applicationVisibilityController;
        SyncCommand = new DelegateCommand(ExecuteSyncCommand);
        // DelegateCommand takes a synchronous delegate, so the async work is wrapped in an async
        // lambda.
        CreateRecipeCommand = new DelegateCommand<ProductViewDto>(async p =>
        {
            await ExecuteCreateRecipeCommand(p);
        });
        // The first load runs on the thread pool, which is why Initialize marshals its UI updates
        // to the dispatcher.
        Task.Run(Initialize);
    }

    private async Task ExecuteCreateRecipeCommand(ProductViewDto p)
    {
        var res = await _productApiService.CreateRecipeProduct(new CreateRecipeProduct()
        {
            ProductId = p.Id
        });
        if (!res.IsSuccess)
        {
            // A failure only shows the message for the returned error code, and the list is
            // reloaded either way.
            MessageBox.Show(ErrorContainer.GetErrorMessage(res.ErrorCode));
        }
        await Initialize();
    }

    private void ExecuteSyncCommand()
    {
        _dialogNavigationService.ShowDialog<SyncCallCenterProductsAndCategoriesViewModel>();
    }

    /// <summary>
    /// Async void so it can serve as the SetProperty change callback.
    /// </summary>
    public async void OnCategoryChanged()
    {
        await Initialize();
    }
    
    public override async Task Initialize()
    {
        // No selected category sends id 0.
        var id = SelectedCategory == null ? 0 : SelectedCategory.Id;
        PaginationObject<ProductViewDto> response = await _productApiService.GetProducts(PaginationHelper.CurrentPage, PaginationHelper.ItemsPerPage, id, SearchingString);
        // A null response leaves the current page and categories as they are.
        if (response == null) return;

        List<ProductCategory> categories = null;
        // The category request runs only while the list was never built.
        if (_categories == null)
            categories = await _categoryApiService.GetCategoriesByIngredient(false, false);

        // Invoke runs on the UI thread, because the collection and bound properties must not be
        // changed from the thread-pool calls.
        Application.Current.Dispatcher.Invoke(() =>
        {
            PaginationHelper.ItemsCount = response.ItemsCount;
            Collection = new(response.Items);

            if (_categories == null)
            {
                // A leading entry titled All is added with its Id left at its default, ahead of
                // the fetched categories.
                _categories = new()
                {
                    new ProductCategory { Title = Properties.Resources.All }
                };
                _categories.AddRange(categories);
                OnPropertyChanged(nameof(Categories));
            }
        });
    }
    
    /// <summary>
    /// Id 0 opens the shared create/update dialog in create mode.
    /// </summary>
    public override void ExecuteCreateCommand() => 
        _dialogNavigationService.ShowDialog<CreateUpdateProductViewModel, int>(0, OnModalClosed);

    public override void ExecuteUpdateCommand(ProductViewDto model)
    {
        if (CanCRUD)
        {
            // Full editing opens the same dialog with the product id; otherwise a restricted food
            // point dialog is used.
            _dialogNavigationService.ShowDialog<CreateUpdateProductViewModel, int>(
                model.Id,
                OnModalClosed);
        }
        else
        {
            _dialogNavigationService.ShowDialog<UpdateProductForFoodPointViewModel, int>(
                model.Id,
                OnModalClosed);
        }
    }

    private void OnModalClosed(ModelDialogParameter<int> callback)
    {
        if (callback.IsSuccess)
        {
            // Reloads off the UI thread only when the dialog reports success.
            Task.Run(async () => await Initialize());
        }
    }

    public override async Task ExecuteDeleteCommand(ProductViewDto model)
    {
        // Only a Yes answer continues to the delete request.
        if (MessageBox.Show(Properties.Resources.DeleteProduct, Properties.Resources.Deleting, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No) return;

        try
        {
            var result = await _productApiService.Delete(new Product { Id = model.Id });
            // The base handler receives the result before any reload, and the list reloads only
            // when the deletion succeeded.
            OnModelDeletedEventHandler(result);

            if (result)
            {
                await Initialize();
            }
        }
        catch (System.Exception exception)
        {
            // Any failure of the request is shown as its message instead of propagating.
            MessageBox.Show(exception.Message);
        }
    }
}
