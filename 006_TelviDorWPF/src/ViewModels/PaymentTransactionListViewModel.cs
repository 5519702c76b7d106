/*
 * Lists payment transactions one page at a time for the date range in DateTimeFilter, together
 * with a total provided by the service. Initialize is the only refresh path. It starts in the
 * background from the constructor and runs again from the load command, after a successful delete,
 * and after any dialog closes successfully. Results are applied on the UI thread, replacing the
 * collection and updating the pagination count and Total. Create and edit both open the same
 * CreateUpdatePaymentTransactionViewModel dialog, with a null model for create.
 */
namespace TelviDor.WPF.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows;
    using TelviDor.API.Interfaces;
    using TelviDor.Domain.Entities;
    using TelviDor.Domain.Entities.DTO;
    using TelviDor.Domain.Enumerations;
    using TelviDor.Shared.DTO;
    using TelviDor.WPF.Dialog;
    using TelviDor.WPF.Models;
    using TelviDor.WPF.Models.Infrastructure;
    using TelviDor.WPF.Services;
    using TelviDor.WPF.Stores;
    using Prism.Commands;

    public class PaymentTransactionListViewModel : ItemsListViewModelBase2<PaymentTransactionsDto>
    {
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IWorkerApiService _workerApiService;
        private readonly IPaymentTransactionApiService _paymentOutcome;

        /// <summary>
        /// Taken from the service result rather than summed locally; change notification is raised
        /// by hand in Initialize.
        /// </summary>
        public decimal Total { get; set; }
        public List<Worker> Workers { get; set; }
        public Worker CreatedWorker { get; set; }
        public Worker AssignedToWorker { get; set; }
        public DelegateCommand LoadDataCommand { get; set; }
        public DateTimeFilter DateTimeFilter { get; set; } = new DateTimeFilter();

        public PaymentTransactionListViewModel(IDialogNavigationService dialogNavigationService,
            IWorkerApiService workerApiService,
            IPaymentTransactionApiService paymentOutcome)
        {
            _dialogNavigationService = dialogNavigationService;
            _workerApiService = workerApiService;
            _paymentOutcome = paymentOutcome;

            LoadDataCommand = new DelegateCommand(ExecuteLoadDataCommand);

            // The first load is not awaited, so the view model exists before any data arrives.
            Task.Run(Initialize);
        }

        public override void ExecuteCreateCommand()
        {
            _dialogNavigationService.ShowDialog<CreateUpdatePaymentTransactionViewModel, PaymentTransactionsDto>(null, OnModalClosed);
        }

        public override async Task ExecuteDeleteCommand(PaymentTransactionsDto model)
        {
            // Only an explicit No cancels; Yes proceeds to the delete call.
            if (MessageBox.Show(Properties.Resources.DeletingExpense_Income, Properties.Resources.Deleting, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
            {
                return;
            }

            try
            {
                var result = await _paymentOutcome.DeletePaymentTransaction(model.Id);
                // The outcome is reported to the base handler before any reload, whether the
                // delete succeeded or not.
                OnModelDeletedEventHandler(result);

                if (result)
                {
                    await Initialize();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either the delete or the following reload end up here and are
                // shown as their message text.
                MessageBox.Show(ex.Message);
            }
        }

        private void ExecuteLoadDataCommand()
        {
            _ = Initialize();
        }

        public override void ExecuteUpdateCommand(PaymentTransactionsDto model)
        {
            _dialogNavigationService.ShowDialog<CreateUpdatePaymentTransactionViewModel, PaymentTransactionsDto>(model, OnModalClosed);
        }

        public override async Task Initialize()
        {
            // Uses the current page and page size from PaginationHelper and the filter's date
            // bounds, so changing any of these takes effect on the next Initialize.
            var result = await _paymentOutcome.GetPPaymentTransactions(PaginationHelper.CurrentPage, 
                                                                       PaginationHelper.ItemsPerPage, 
                                                                       0, 
                                                                       0, 
                                                                       DateTimeFilter.FromDate, 
                                                                       DateTimeFilter.ToDate);

            // A null result leaves the current list, count and total as they were.
            if (result == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The server's item count drives the page controls, while Collection holds only
                // the current page.
                PaginationHelper.ItemsCount = result.ItemsCount;
                Collection = new ObservableCollection<PaymentTransactionsDto>(result.Items);
                Total = result.Total;
                OnPropertyChanged(nameof(Total));
            });
        }

        /// <summary>
        /// A dialog closed without success triggers no reload.
        /// </summary>
        private void OnModalClosed(ModelDialogParameter<PaymentTransactionsDto> callback)
        {
            if (callback.IsSuccess)
            {
                _ = Initialize();
            }
        }
    }
}
