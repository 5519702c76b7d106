/*
 * Shows one child view model at a time inside the items layout, and five navigation commands
 * switch between products, categories, tables, halls and printer places. Each command calls its
 * factory delegate, so every navigation builds a new child. Assigning ContentViewModel disposes
 * the previous child and then raises change notification so the bound view swaps content.
 * ContentViewModel stays null until the first command runs, and disposing the layout also disposes
 * whichever child is current.
 */
using System;
using Prism.Commands;

namespace TelviDor.WPF.ViewModels;

public class ItemsLayoutViewModel : ViewModelBase
{
    /// <summary>
    /// Factories rather than instances, because each child is disposed when replaced and a fresh
    /// one is needed on the next visit.
    /// </summary>
    private readonly Func<ViewModelBase> _productsListViewModel;
    private readonly Func<ViewModelBase> _categoriesListViewModel;
    private readonly Func<ViewModelBase> _tablesListViewModel;
    private readonly Func<ViewModelBase> _hallsListViewModel;
    private readonly Func<ViewModelBase> _printerPlacesViewModel;

    private ViewModelBase _contentViewModel;
    public ViewModelBase ContentViewModel
    {
        get => _contentViewModel;
        set
        {
            // The null-conditional covers the first assignment, when no child exists yet.
            _contentViewModel?.Dispose();
            _contentViewModel = value;
            OnPropertyChanged(nameof(ContentViewModel));
        }
    }
    
    public DelegateCommand NavigateProductsListViewCommand { get; set; }
    public DelegateCommand NavigateCategoriesListViewCommand { get; set; }
    public DelegateCommand NavigateTablesListViewCommand { get; set; }
    public DelegateCommand NavigateHallsListViewCommand { get; set; }
    public DelegateCommand NavigatePrinterPlacesListViewCommand { get; set; }

    public ItemsLayoutViewModel(
        Func<ViewModelBase> productsListViewModel,
        Func<ViewModelBase> categoriesListViewModel,
        Func<ViewModelBase> tablesListViewModel,
        Func<ViewModelBase> hallsListViewModel,
        Func<ViewModelBase> printerPlacesViewModel
        )
    {
        // Commands are created before the factories are stored, which is harmless because they
        // only execute after construction finishes.
        NavigateProductsListViewCommand = new DelegateCommand(ExecuteNavigateProductsListViewCommand);
        NavigateCategoriesListViewCommand = new DelegateCommand(ExecuteNavigateCategoriesListViewCommand);
        NavigateTablesListViewCommand = new DelegateCommand(ExecuteNavigateTablesListViewCommand);
        NavigateHallsListViewCommand = new DelegateCommand(ExecuteNavigateHallsListViewCommand);
        NavigatePrinterPlacesListViewCommand = new DelegateCommand(ExecuteNavigatePrinterPlacesListViewCommand);

        _productsListViewModel = productsListViewModel;
        _categoriesListViewModel = categoriesListViewModel;
        _tablesListViewModel = tablesListViewModel;
        _hallsListViewModel = hallsListViewModel;
        _printerPlacesViewModel = printerPlacesViewModel;
    }
    
    private void ExecuteNavigatePrinterPlacesListViewCommand() => ContentViewModel = _printerPlacesViewModel();
    private void ExecuteNavigateHallsListViewCommand() => ContentViewModel = _hallsListViewModel();
    private void ExecuteNavigateTablesListViewCommand() => ContentViewModel = _tablesListViewModel();
    private void ExecuteNavigateCategoriesListViewCommand() => ContentViewModel = _categoriesListViewModel();
    private void ExecuteNavigateProductsListViewCommand() => ContentViewModel = _productsListViewModel();
    public override void Dispose()
    {
        // The current child is disposed before the layout's own base cleanup.
        ContentViewModel?.Dispose();
        base.Dispose();
    }
}
