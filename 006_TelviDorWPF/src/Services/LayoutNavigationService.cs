/*
 * Navigates to a view model of type TViewModel by wrapping a newly created instance in a
 * LayoutViewModel and placing that layout into the navigation store. The layout also gets a new
 * navigation bar, the shared status view model, the size store and the settings service. Each
 * Navigate call builds a new content view model and a new navigation bar, but the status view
 * model is the same instance every time.
 */
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels;
using System;
using System.Windows;

namespace TelviDor.WPF.Services
{
    public class LayoutNavigationService<TViewModel> : INavigationService
        where TViewModel : ViewModelBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly Func<TViewModel> _createViewModel;
        private readonly ViewModelBase _statusViewModel;
        private readonly Func<NavigationBarViewModel> _createNavigationBarViewModel;
        private readonly HeigthWidthStore _heigthWidthStore;
        private readonly IApplicationSettingService _applicationSettingService;
        private TViewModel _currentViewModel;

        public LayoutNavigationService(NavigationStore navigationStore, 
            Func<TViewModel> createViewModel, 
            ViewModelBase statusViewModel,
            Func<NavigationBarViewModel> createNavigationBarViewModel,
            HeigthWidthStore heigthWidthStore,
            IApplicationSettingService applicationSettingService)
        {
            _navigationStore = navigationStore;
            _createViewModel = createViewModel;
            _statusViewModel = statusViewModel;
            _createNavigationBarViewModel = createNavigationBarViewModel;
            _heigthWidthStore = heigthWidthStore;
            _applicationSettingService = applicationSettingService;
        }

        public void Navigate()
        {
            // The created view model is also kept in a field, which each later Navigate call
            // overwrites.
            _currentViewModel = _createViewModel();

            _navigationStore.CurrentViewModel = new LayoutViewModel(_createNavigationBarViewModel(), _statusViewModel, _currentViewModel, _heigthWidthStore, _applicationSettingService);
        }
    }
}
