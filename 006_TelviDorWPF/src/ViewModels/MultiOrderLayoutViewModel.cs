/*
 * Hosts the delivery/takeaway order screens. It shows whichever view model the shared
 * MultiOrderNavigationStore currently holds, starts on the list view from the injected factory,
 * and raises ContentViewModel changes whenever the store switches.
 */
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class MultiOrderLayoutViewModel : ViewModelBase
    {
        private readonly Func<ViewModelBase> _multiOrdersListViewModel;
        private readonly MultiOrderNavigationStore _navigationStore;

        public ViewModelBase ContentViewModel => _navigationStore.CurrentViewModel;

        public MultiOrderLayoutViewModel(Func<ViewModelBase> multiOrdersListViewModel, MultiOrderNavigationStore multiOrderNavigationStore)
        {
            _multiOrdersListViewModel = multiOrdersListViewModel;
            _navigationStore = multiOrderNavigationStore;
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;
            // The handler is attached first, so this first navigation already notifies the bound
            // view.
            NaviagateMultiOrdersListView();
            WindowTitle = "Доставка/С собой";
        }

        private void NaviagateMultiOrdersListView()
        {
            _navigationStore.CurrentViewModel = _multiOrdersListViewModel();
        }

        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }

        /// <summary>
        /// Disposes the shown view model and detaches from the store, so the store no longer keeps
        /// this layout alive.
        /// </summary>
        public override void Dispose()
        {
            ContentViewModel?.Dispose();
            _navigationStore.CurrentViewModelChanged -= OnCurrentViewModelChanged;
            base.Dispose();
        }
    }
}
