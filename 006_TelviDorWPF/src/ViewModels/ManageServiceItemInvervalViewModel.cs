/*
 * Lets the user cancel intervals of an ordered service or change their tariff modification. On
 * open, all tariffs are fetched and each interval of the cart's service is wrapped, in start-time
 * order, with its tariff's title and modifications. On confirm, the changes are saved at once only
 * for an existing order. The edited intervals are then handed back to the caller as the dialog
 * result.
 */
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using TelviDor.WPF.Stores.Commands;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class ManageServiceItemInvervalViewModel : ItemDialogViewModelBase<ManagingIntervalParam>
    {
        private readonly INotificationService _notificationService;
        private readonly API.IApiClient _apiClient;
        private readonly IAccountStore _accountStore;
        public OrderServiceItemViewModel Service { get; set; }
        public DateTime OrderCreatedAt { get; set; }
        public int OrderId { get; set; }
        public ObservableCollection<ServiceItemIntervalManagingViewModel> Intervals { get; set; }

        public ManageServiceItemInvervalViewModel(ModalNavigationStore storeBase, INotificationService notificationService,
            TelviDor.API.IApiClient apiClient, IAccountStore accountStore) : base(storeBase)
        {
            _notificationService = notificationService;
            _apiClient = apiClient;
            _accountStore = accountStore;
            Intervals = new ObservableCollection<ServiceItemIntervalManagingViewModel>();
        }

        /// <summary>
        /// The request lists every interval with its cancel flag and chosen modification id, or
        /// null when none is chosen.
        /// </summary>
        public override async Task ExecuteConfirmCommand()
        {
            var requestModel = new Shared.DTO.IntervalUpdatingRequest()
            {
                OrderId = OrderId,
                Intervals = Intervals.Select(f => new Shared.DTO.IntervalUpdatingDto()
                {
                    Id = f.Id,
                    IsCanceled = f.IsCanceled,
                    TariffModificationId = f.SelectedModification?.Id
                }),
            };

            // An order id of 0 means the order is not saved yet, so nothing is sent and the result
            // is only passed back. For a saved order, a failed update shows an error notification
            // and keeps the dialog open.
            if (OrderId > 0)
            {
                var updatingResult = await _apiClient.UpdateIntervals(requestModel);
                if (!updatingResult.IsSuccess)
                {
                    _notificationService.ShowNotificationWhenError(ErrorContainer.GetErrorMessage(updatingResult.ErrorCode), 5);
                    return;
                }
            }

            // A chosen modification is copied into a CustomTariffModification; no selection gives
            // a null modification for that interval.
            var managingInterval = new ManagingIntervalParam()
            {
                Intervals = Intervals.Select(f => new Telvidor.Data.Schedule.UpdatingInterval(f.Id, f.IsCanceled, (Telvidor.Data.Schedule.ITariffModification)(f.SelectedModification == null ? null : new Telvidor.Data.Schedule.CustomTariffModification(f.SelectedModification.Id, f.SelectedModification.Title, f.SelectedModification.Price, f.SelectedModification.TariffId)))),
            };

            CloseDialogOnSuccess(managingInterval);
        }

        /// <summary>
        /// Tariffs are looked up by each interval's TariffId. An unknown tariff gives a null title
        /// and no modifications to choose from. The current account is passed to each row view
        /// model. Intervals is not cleared here before rows are added.
        /// </summary>
        public override async void OnDialogOpen(ManagingIntervalParam managingIntervalParam)
        {
            var tariffs = await _apiClient.GetAllTariffs();

            foreach (var item in managingIntervalParam.Cart.Service.Intervals.OrderBy(f => f.StartedAt))
            {
                var tariff = tariffs.FirstOrDefault(f => f.Id == item.TariffId);

                Intervals.Add(new ServiceItemIntervalManagingViewModel(item, tariff?.Title, tariff == null ? Enumerable.Empty<TariffModificationDto>() : tariff.TariffModifications, _accountStore.CurrentAccount));
            }

            // These properties have plain setters, so the view is notified below for Service and
            // OrderCreatedAt; OrderId is not bound this way.
            OrderId = managingIntervalParam.Cart.OrderId;
            Service = managingIntervalParam.Cart.Service;
            OrderCreatedAt = managingIntervalParam.Cart.OrderCreated;
            OnPropertyChanged(nameof(Service));
            OnPropertyChanged(nameof(OrderCreatedAt));
        }
    }
}
