/*
 * Hosts whichever view model the take-away and delivery navigation store currently holds. The
 * constructor subscribes to the store's change event before it assigns the first view model from
 * the factory, so that first assignment already raises a ContentViewModel change. Dispose removes
 * the handler.
 */
using TelviDor.WPF.Stores;
using System;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class TakeAwayAndDeliveryLayoutViewModel : ViewModelBase
    {
        private readonly Func<ViewModelBase> _viewModel;
        private readonly TakeAwayAndDeliveryNavigationStore _navigationStore;


        public ViewModelBase ContentViewModel => _navigationStore.CurrentViewModel;

        public TakeAwayAndDeliveryLayoutViewModel(
            Func<ViewModelBase> viewModel,
            TakeAwayAndDeliveryNavigationStore navigationStore)
        {
            _viewModel = viewModel;
            _navigationStore = navigationStore;

            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;

            NavigateToListView();
        }

        private void NavigateToListView()
        {
            _navigationStore.CurrentViewModel = _viewModel();
        }

        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }

        /// <summary>
        /// The store's event holds a reference to this layout, so unsubscribing lets the layout be
        /// collected even if the store lives on.
        /// </summary>
        public override void Dispose()
        {
            _navigationStore.CurrentViewModelChanged -= OnCurrentViewModelChanged;
            base.Dispose();
        }
    }
}
