/*
 * Hosts a switch between two warehouse screens. Picking an entry in Warehouses builds a fresh view
 * model from the matching factory and stores it in the shared navigation store. The store's change
 * event is then relayed as a ContentViewModel change for the bound content area.
 */
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class FoodPointWarehousesLayoutViewModel : ViewModelBase
    {
        private readonly Func<ViewModelBase> _ingredientWarehouse;
        private readonly Func<ViewModelBase> _readyProductWarehouse;
        private readonly FoodPointWarehousesNavigationStore _navigationStore;
        private List<string> _warehouses;
        private string _selectedWarehouse;

        public ViewModelBase ContentViewModel => _navigationStore.CurrentViewModel;
        public IEnumerable<string> Warehouses => _warehouses;
        public string SelectedWarehouse
        {
            get => _selectedWarehouse;
            // The callback runs after the stored value changes, which triggers navigation.
            set => SetProperty(ref _selectedWarehouse, value, WarehouseSelectedChanged);
        }
        public FoodPointWarehousesLayoutViewModel(
            Func<ViewModelBase> ingredientWarehouse,
            Func<ViewModelBase> readyProductWarehouse,
            FoodPointWarehousesNavigationStore navigationStore)
        {
            _ingredientWarehouse = ingredientWarehouse;
            _readyProductWarehouse = readyProductWarehouse;
            _navigationStore = navigationStore;
            // Subscribed before the first selection below, so the initial navigation already
            // raises the ContentViewModel change.
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;
            _warehouses = new List<string>
            {
                Resources.ReadyProductWarehouse,
                Resources.IngredientWarehouse
            };
            // Selects the first entry, the ready-product warehouse, so a screen is shown from the
            // start.
            SelectedWarehouse = _warehouses.FirstOrDefault();
            WindowTitle = "Склады филиалов";
        }

        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }
        /// <summary>
        /// Matches on the localized resource strings; a value equal to neither leaves the current
        /// screen in place. Each call invokes the factory, so every switch gets a new view model
        /// instance.
        /// </summary>
        private void WarehouseSelectedChanged()
        {
            if (SelectedWarehouse == Resources.IngredientWarehouse)
            {
                _navigationStore.CurrentViewModel = _ingredientWarehouse();
            }
            if (SelectedWarehouse == Resources.ReadyProductWarehouse)
            {
                _navigationStore.CurrentViewModel = _readyProductWarehouse();
            }
        }
    }
}
