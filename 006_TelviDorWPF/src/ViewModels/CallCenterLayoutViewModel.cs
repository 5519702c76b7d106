/*
 * Hosts the call-center area and shows whatever view model CallCenterNavigationStore currently
 * holds. It re-raises ContentViewModel whenever the store changes. Construction navigates to a
 * fresh view model from the supplied factory.
 */
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class CallCenterLayoutViewModel : ViewModelBase
    {
        private readonly Func<ViewModelBase> _viewModel;
        private readonly CallCenterNavigationStore _navigationStore;

        public ViewModelBase ContentViewModel { get => _navigationStore.CurrentViewModel; }

        public CallCenterLayoutViewModel(Func<ViewModelBase> viewModel, CallCenterNavigationStore tableNavigationStore)
        {
            _viewModel = viewModel;
            _navigationStore = tableNavigationStore;
            // Subscribing before the first navigation lets the initial assignment raise
            // ContentViewModel.
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;

            NaviagateToView();

            WindowTitle = "Кол центр";
        }

        private void NaviagateToView()
        {
            _navigationStore.CurrentViewModel = _viewModel();
        }

        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }

        public override void Dispose()
        {
            // The orders list view model is left undisposed, so it can still be used after the
            // layout is gone.
            if (ContentViewModel is not CallCenterOrdersListViewModel)
            {
                ContentViewModel?.Dispose();
            }

            base.Dispose();
        }
    }
}
