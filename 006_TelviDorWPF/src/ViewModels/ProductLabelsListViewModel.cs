/*
 * Paged, searchable report of order item labels. Initialize asks the report API for one page,
 * using the current page, page size and search text. It then replaces Collection and the total
 * item count on the UI dispatcher. Per-row commands open a payment detail dialog for the row's
 * order or restore that order through the order operation service. Notifications report how the
 * restore went. A back command navigates through the logo navigation service.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.ViewModels
{
    public class ProductLabelsListViewModel : ReportViewModelBase<ReportOrderItemLabelGetDto>
    {
        private readonly IReportApiService _reportApiService;
        private readonly IDialogNavigationService _dialogNavigationService;
        private readonly IOrderOperationService _orderOperationService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Opens the payment detail dialog, passing the row's OrderId as its parameter.
        /// </summary>
        public ICommand DetailCommand { get; set; }

        /// <summary>
        /// Restores the row's order asynchronously; see RestoreOrder.
        /// </summary>
        public ICommand RestoreCommand { get; set; }

        public ICommand NavigateBackCommand { get; set; }

        public ProductLabelsListViewModel(
            IReportApiService reportApiService,
            IDialogNavigationService dialogNavigationService,
            IOrderOperationService orderOperationService,
            INotificationService notificationService, ILogoNavigationService logoNavigationService)
        {
            _reportApiService = reportApiService;
            _dialogNavigationService = dialogNavigationService;
            _orderOperationService = orderOperationService;
            _notificationService = notificationService;
            Collection = new ObservableCollection<ReportOrderItemLabelGetDto>();


            DetailCommand = new DelegateCommand<ReportOrderItemLabelGetDto>(t =>
            {
                _dialogNavigationService.ShowDialog<ReportPaymentDetailViewModel, int>(t.OrderId);
            });
            
            RestoreCommand = new DelegateCommand<ReportOrderItemLabelGetDto>(async t =>
            {
                await RestoreOrder(t);
            });
            // Navigates away through the logo navigation service passed to the constructor. It is
            // captured by the lambda rather than kept in a field.
            NavigateBackCommand = new DelegateCommand(() => {
                logoNavigationService.Navigate();
            });
        }


        private async Task RestoreOrder(ReportOrderItemLabelGetDto obj)
        {
            
            // The order is restored with a price of 0, with neither the online flag nor the
            // external flag set. Only the order id comes from the row.
            var result = await _orderOperationService.RestoreOrder(
                comeFromOnline: false,
                comeFromExternal: false, 
                price: 0,
                orderId: obj.OrderId
            );

            // An error code of -1 ends the method without showing any notification.
            if ( result.ErrorCode == -1 )
            {
                return;
            }

            if (result.IsSuccess)
            {
                _notificationService.ShowNotificationWhenSuccess();
            }
            else
            {
                _notificationService.ShowNotificationWhenError(result);
            }
        }

        protected override async Task Initialize()
        {
            // These are the query parameters for the labels request. The page values come from
            // PaginationHelper, and the search text is sent as is.
            var paramos = new Dictionary<string, string>
            {
                {
                    "CurrentPage", PaginationHelper.CurrentPage.ToString()
                },
                {
                    "PageSize", PaginationHelper.ItemsPerPage.ToString()
                },
                {
                    "SearchingString", SearchingString
                },
            };

            var result = await _reportApiService.GetLabels(paramos);
            // When no result comes back, the rows and item count already shown are left unchanged.
            if (result == null)
            {
                return;
            }

            // The collection and the item count are replaced together on the UI thread. Clearing
            // first means that only the new page's rows stay.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Collection.Clear();
                Collection.AddRange(result.Items);
                // Setting the total count presumably lets PaginationHelper work out how many pages
                // there are.
                PaginationHelper.ItemsCount = result.ItemsCount;
            });
        }

    }
}
