/*
 * Drives the dialog that creates or edits a service. The constructor prepares an active blank
 * service, and OnDialogOpen swaps in a copy of an existing one, then loads its rate schedule into
 * the child ServiceRateScheduleViewModel. On confirm, the service fields and the child's schedule
 * are validated first. They are then merged into one request, sent as an update or a create, and
 * the dialog closes only on success.
 */
using TelviDor.API;
using TelviDor.Shared.ApiClientModels;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Models;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class CreateUpdateServiceViewModel : ItemDialogViewModelBase<GetServiceDto>
    {
        private readonly IApiClient _apiClient;
        private int _selectedTabIndex;

        public CreateUpdateServiceViewModel(ModalNavigationStore storeBase, IApiClient apiClient) : base(storeBase)
        {
            // New services start active, so a create dialog defaults to an active record until the
            // user changes it.
            Service = new ServiceDto() { IsActive = true };
            _apiClient = apiClient;
            // The rate schedule editor shares the same API client and owns the schedule part of
            // the request, through IsValid and Get.
            ServiceRateScheduleViewModel = new ServiceRateScheduleViewModel(apiClient);
            Title = Properties.Resources.CreateNewService;
        }

     
        public ServiceDto Service { get; set;  }

        public ServiceRateScheduleViewModel ServiceRateScheduleViewModel { get; set; }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;

            set => SetProperty(ref _selectedTabIndex, value, () =>
                { var c = SelectedTabIndex;  var w = TariffTab; return;}, nameof(SelectedTabIndex));
        }

        public int TariffTab = 1;

        /// <summary>
        /// Checks run in a fixed order, and the first failure stops the save. A blank title returns
        /// without any message. ICPS, barcode and schedule errors each show a message box.
        /// </summary>
        public override async Task ExecuteConfirmCommand()
        {
            if (string.IsNullOrWhiteSpace(Service.Title))
            {
                return;
            }

            // ICPS is optional, but when present it must be exactly 17 characters; 16 or 18
            // characters are rejected.
            if(!string.IsNullOrWhiteSpace(Service.Icps) && Service.Icps.Length != 17)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.IcpsLengthError);
                return;
            }

            if (!IsValidBarCode())
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.BarcodeLengthError);
                return;
            }
            
            if(!ServiceRateScheduleViewModel.IsValid(out var message))
            {
                System.Windows.Forms.MessageBox.Show(message);
                return;
            }

            Result response;

            var request = GetRequestModel();
               
            // A positive Id means the service already exists and is updated; 0 means a create.
            if (Service.Id > 0)
            {
                response = await _apiClient.UpdateService(request);
            }
            else
            {
                response = await _apiClient.CreateService(request);
            }

            // On success the dialog closes with no result. On failure the API error code is turned
            // into a message and the dialog stays open, so the user can retry.
            if (response.IsSuccess)
            {
                CloseDialogOnSuccess(null);
                return;
            }

            System.Windows.MessageBox.Show(ErrorContainer.GetErrorMessage(response.ErrorCode));
        }

        /// <summary>
        /// An empty barcode is accepted; otherwise only 8 or 13 characters pass, so a 12-character
        /// code fails.
        /// </summary>
        private bool IsValidBarCode() => string.IsNullOrWhiteSpace(Service.BarCode) || Service.BarCode.Length == 13 || Service.BarCode.Length == 8;

        /// <summary>
        /// Edit mode copies the given model into a new ServiceDto rather than binding to the passed
        /// object. The schedule load runs for Service.Id, which is still 0 in create mode, and the
        /// tab is then reset to the first one.
        /// </summary>
        public override async void OnDialogOpen(GetServiceDto model)
        {   
            if (model != null)
            {
                Title = Properties.Resources.UpdateService;
                Service = new ServiceDto()
                {
                    BarCode = model.BarCode,
                    IsActive = model.IsActive,
                    Icps = model.Icps,
                    Id = model.Id,
                    PackageCode = model.PackageCode,
                    Title = model.Title,
                    UseServicePercentage = model.UseServicePercentage,
                };

            }

            // Service has a plain auto-property with no change notification, so the view is told
            // here that it was replaced.
            OnPropertyChanged(nameof(Service));

            await ServiceRateScheduleViewModel.LoadData(Service.Id);

            SelectedTabIndex = 0;
        }

        /// <summary>
        /// Builds the request from the current Service fields, with RateSchedule taken from the
        /// child view model at the time of the call.
        /// </summary>
        private ServiceRequestDto GetRequestModel()
        {
            return new ServiceRequestDto()
            {
                BarCode = Service.BarCode,
                Icps = Service.Icps,
                Id = Service.Id,
                IsActive = Service.IsActive,
                PackageCode = Service.PackageCode,
                RateSchedule = ServiceRateScheduleViewModel.Get(),
                Title = Service.Title,
                UseServicePercentage = Service.UseServicePercentage,
            };
        }
    }
}
