/*
 * Lists return orders page by page for a date range that starts a week earlier than the default,
 * and lets the user open or cancel one. Initialize fetches the current page from the API client
 * and replaces the rows, item count and total on the UI dispatcher. A successful cancellation
 * shows a success notification and reloads through the same method, while a failed or null result
 * shows an error notification.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelviDor.API;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services.Notification;
using Prism.Commands;
using static System.String;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.ViewModels
{
    public class ReturnOrdersListViewModel : ReportViewModelBase<Shared.DTO.GetReturnOrderDto>, ISettingNavigationViewModel
    {
        private readonly TelviDor.API.IApiClient _apiClient;
        private readonly INotificationService _notificationService;
        private readonly IDialogNavigationService _dialogNavigationService;
        public ICommand CancelCommand { get; set; }
        public ICommand DetailCommand { get; set; }

        public ReturnOrdersListViewModel(IApiClient apiClient, INotificationService notificationService, IDialogNavigationService dialogNavigationService)
        {
            // Moves the start of the default range seven days earlier before the first load uses
            // it.
            DateTimeFilter.FromDate = DateTimeFilter.FromDate.AddDays(-7);
            _apiClient = apiClient;
            _notificationService = notificationService;
            _dialogNavigationService = dialogNavigationService;
            Collection = new System.Collections.ObjectModel.ObservableCollection<Shared.DTO.GetReturnOrderDto>();
            CancelCommand = new DelegateCommand<Shared.DTO.GetReturnOrderDto>(async t => await CancelDocument(t));
            DetailCommand = new DelegateCommand<Shared.DTO.GetReturnOrderDto>(DetailDocument);
            // Not awaited, so the constructor returns while the first page is still loading.
            Initialize();
        }

        public string PageId => "{87A60F9B-D029-4039-B0FF-FD269A36BBBF}";
        public string PageTitle => Resources.OrderReturnView_Header;

        protected override async Task Initialize()
        {
            var data = await _apiClient.GetReturnOrders(
                    DateTimeFilter.FromDate,
                    DateTimeFilter.ToDate,
                    PaginationHelper.CurrentPage,
                    PaginationHelper.ItemsPerPage
                )
                ;

            // A null response leaves the previously shown rows, count and total unchanged.
            if (data == null) return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                Collection.Clear();
                Collection.AddRange(data.Items);
                PaginationHelper.ItemsCount = data.ItemsCount;
                Total = data.Total;
            });
        }

        private void DetailDocument(Shared.DTO.GetReturnOrderDto obj)
        {
            _dialogNavigationService.ShowDialog<TelviDor.WPF.ViewModels.DetailReturnOrderViewModel, int>(obj.Id);
        }

        private async Task CancelDocument(Shared.DTO.GetReturnOrderDto getReturnOrderDto)
        {
            // Asks for confirmation before calling the API; answering No stops here.
            if (MessageBox.Show("Вы действительно хотите отменить текущий документ?", "Отмена", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            var result = await _apiClient.CancelReturnOrder(getReturnOrderDto.Id);
            // A null result is treated like a failed one, and both pass result to the error
            // notification.
            if (result is null || !result.IsSuccess)
            {
                _notificationService.ShowNotificationWhenError(result);
            }
            else
            {
                _notificationService.ShowNotificationWhenSuccess();
                // Reloads the current page so the list reflects the cancellation.
                await Initialize();
            }
        }
    }
}
