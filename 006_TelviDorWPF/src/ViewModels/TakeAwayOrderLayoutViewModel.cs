/*
 * Shows the take-away area's current content: on construction it subscribes to the navigation
 * store, sets the store's current view model to a new orders-list view model, and re-raises each
 * store change as a ContentViewModel change so bound views refresh.
 */
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class TakeAwayOrderLayoutViewModel : ViewModelBase
    {
        private readonly Func<ViewModelBase> _takeAwayOrdersListView;
        private readonly TakeAwayNavigationStore _navigationStore;


        public ViewModelBase ContentViewModel => _navigationStore.CurrentViewModel;

      
        public TakeAwayOrderLayoutViewModel(
            Func<ViewModelBase> takeAwayOrdersListView,
            TakeAwayNavigationStore tableNavigationStore
           )
        {
         
            _takeAwayOrdersListView = takeAwayOrdersListView;

            _navigationStore = tableNavigationStore;
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;
                NaviagateTablesListControlView();
          
            WindowTitle = Properties.Resources.Take_Away;

        }

        private void NaviagateTablesListControlView()
        {
            // The factory is invoked on each call, so every navigation gets a new instance.
            _navigationStore.CurrentViewModel = _takeAwayOrdersListView();
        }


        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }
        public override void Dispose()
        {
            // Disposes whichever view model the store currently holds.
            ContentViewModel?.Dispose();
            base.Dispose();

        }
    }
}
