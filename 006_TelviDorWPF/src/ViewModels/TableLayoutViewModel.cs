/*
 * Hosts whatever view model the table navigation store currently holds, starting with the tables
 * list taken from the list store. Each store change is forwarded as a ContentViewModel change so
 * the bound view swaps content. On dispose, the current content is disposed unless it is the
 * tables list. The store subscription is then removed.
 */
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    public class TableLayoutViewModel : ViewModelBase
    {
        private readonly TableOrdersListViewModelStore _tableOrdersListViewModelStore;
        private readonly TableNavigationStore _tableNavigationStore;

        public ViewModelBase ContentViewModel => _tableNavigationStore.CurrentViewModel;

        public TableLayoutViewModel(TableOrdersListViewModelStore tableOrdersListViewModelStore, TableNavigationStore tableNavigationStore)
        {
            _tableOrdersListViewModelStore = tableOrdersListViewModelStore;
            _tableNavigationStore = tableNavigationStore;
            // Subscribing before the first navigation lets that initial assignment notify the view
            // as well.
            _tableNavigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;

            NaviagateTablesListControlView();
            WindowTitle = Resources.Tables;
        }


        private void NaviagateTablesListControlView()
        {
            _tableNavigationStore.CurrentViewModel = _tableOrdersListViewModelStore.GetViewModel();
        }

        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }

        public override void Dispose()
        {
            // Only content other than the tables list is disposed here. The list instance comes
            // from the list store and is left alone.
            if (ContentViewModel is not TableOrdersListViewModel)
            {
                ContentViewModel?.Dispose();
            }

            // The store keeps a delegate to this instance until it is detached here.
            _tableNavigationStore.CurrentViewModelChanged -= OnCurrentViewModelChanged;

            base.Dispose();
        }
    }
}
