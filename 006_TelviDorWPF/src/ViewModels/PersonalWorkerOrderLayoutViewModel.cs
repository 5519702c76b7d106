/*
 * Hosts whichever view model the personal worker order navigation store currently holds, starting
 * with one built by the injected factory. Whenever the store reports a change, it re-raises
 * ContentViewModel so the view swaps its content.
 */
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class PersonalWorkerOrderLayoutViewModel : ViewModelBase
    {
        private readonly Func<ViewModelBase> _viewModel;
        private readonly PersonalWorkerOrderNavigationStore _navigationStore;
        public ViewModelBase ContentViewModel => _navigationStore.CurrentViewModel;
        public PersonalWorkerOrderLayoutViewModel(Func<ViewModelBase> viewModel, PersonalWorkerOrderNavigationStore tableNavigationStore)
        {
            _viewModel = viewModel;
            _navigationStore = tableNavigationStore;
            // Subscribed before the first navigation, so the initial assignment also raises
            // ContentViewModel.
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;
            NaviagateToInitial();
            WindowTitle = "Заказы для сотрудников";
        }
        private void NaviagateToInitial()
        {
            _navigationStore.CurrentViewModel = _viewModel();
        }
        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(ContentViewModel));
        }
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
