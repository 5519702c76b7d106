/*
 * Lists order-type percent records fetched from the API and opens dialogs to edit one record or
 * the worker percent settings. The constructor starts the first load. The list reloads only after
 * an edit dialog reports success. Each load replaces the whole collection inside a dispatcher
 * call, so the bound view sees a single property change.
 */
using TelviDor.API.Interfaces;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class OrderTypePercentListViewModel : ViewModelBase
    {
        protected readonly IOrderTypePercentApiService _orderTypePercentApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        /// <summary>
        /// Replaced as a whole rather than edited in place, and SetProperty raises the change
        /// notification the view rebinds on.
        /// </summary>
        private ObservableCollection<Domain.Entities.OrderTypePercent> _collection;
        public ObservableCollection<Domain.Entities.OrderTypePercent> Collection
        {
            get => _collection;
            set => SetProperty(ref _collection, value);
        }
        public DelegateCommand<Domain.Entities.OrderTypePercent> UpdateCommand { get; set; }
        public DelegateCommand SettingCommand { get; set; }
        public OrderTypePercentListViewModel(IOrderTypePercentApiService itemApiService, IDialogNavigationService dialogNavigationService)
        {
            _orderTypePercentApiService = itemApiService;
            _dialogNavigationService = dialogNavigationService;
            UpdateCommand = new DelegateCommand<Domain.Entities.OrderTypePercent>(ExecuteUpdate);
            SettingCommand = new DelegateCommand(ExecuteSettingCommand);
            Initialize();
        }
        private void ExecuteSettingCommand()
        {
            _dialogNavigationService.ShowDialog<UpdateWorkerPercentSettingViewModel>();
        }
        private void ExecuteUpdate(Domain.Entities.OrderTypePercent model)
        {
            // Passes the clicked record into the edit dialog and registers OnModelUpdated to
            // receive its result.
            _dialogNavigationService.ShowDialog<UpdateOrderTypePercentViewModel, Domain.Entities.OrderTypePercent>(model, OnModelUpdated);
        }
        private void OnModelUpdated(ModelDialogParameter<Domain.Entities.OrderTypePercent> model)
        {
            // A cancelled or failed edit leaves the list as it is and skips the API call.
            if (!model.IsSuccess)
            {
                return;
            }
            Initialize();
        }
        public async Task Initialize()
        {
            var result = await _orderTypePercentApiService.GetList();
            // Creating the collection inside Dispatcher.Invoke keeps the assignment on the UI
            // thread, whichever thread the await resumes on.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Collection = new ObservableCollection<Domain.Entities.OrderTypePercent>(result);
            });
        }
    }
}
