/*
 * Backs a dialog where the user picks an active service and, optionally, one of the modifications
 * of the tariff that applies to that service right now. Choosing a service looks up the current
 * tariff in that service's schedule. It loads the tariff's modifications from the API once per
 * tariff id, caches them and then refreshes the bound lists. Confirming returns the service id and
 * a CustomTariffModification built from the chosen modification.
 */
using Telvidor.Data.Schedule;
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Stores;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class SelectServiceViewModel : ItemDialogViewModelBase<SelectServiceParam>
    {
        /// <summary>
        /// Modification lists keyed by tariff id; each list is fetched once and reused for every
        /// later selection that resolves to the same tariff, and nothing in this class removes
        /// entries.
        /// </summary>
        private Dictionary<int, IEnumerable<TariffModificationDto>> _cachedModifications;

        private readonly ServiceStore _serviceStore;
        private readonly IApiClient _apiClient;
        private ServiceViewModel _selectedService;
        private TariffModificationDto _selectedModification;
        /// <summary>
        /// Modification passed in by OnDialogOpen that must be reselected once ServiceSelected has
        /// a list to look it up in; it is cleared after that single use.
        /// </summary>
        private ITariffModification _pendingModification;

        public IEnumerable<ServiceViewModel> Services => _serviceStore.ActiveServices;

        public ServiceViewModel SelectedService
        {
            get { return _selectedService; }
            // Selecting a service reloads the modifications through ServiceSelected, which is
            // passed to SetProperty as the change callback.
            set { SetProperty(ref _selectedService, value, () => ServiceSelected()); }
        }
        /// <summary>
        /// Plain auto-property with no change notification of its own; ServiceSelected replaces it
        /// and then raises the change by hand.
        /// </summary>
        public List<TariffModificationDto> Modifications { get; set; }
        public TariffModificationDto SelectedModification
        {
            get { return _selectedModification; }
            set
            {
                SetProperty(ref _selectedModification, value,
                    onChanged: () => OnPropertyChanged(nameof(CanConfirm)));
            }
        }

        public bool ServiceIsEmpty => Services == null || !Services.Any();
        public bool ModificationIsEmpty => Modifications == null || !Modifications.Any();
        public string CurrentTariffTitle { get; set; }

        /// <summary>
        /// A service alone is enough when its tariff has no modifications, but once any exist one
        /// must be picked. For example, an empty list with a service selected gives true, while
        /// three modifications and none picked gives false.
        /// </summary>
        public override bool CanConfirm => SelectedService != null && (!Modifications.Any() || SelectedModification != null);

        public SelectServiceViewModel(ModalNavigationStore modalNavigationStore, ServiceStore serviceStore, IApiClient apiClient)
            : base(modalNavigationStore)
        {
            _serviceStore = serviceStore;
            _apiClient = apiClient;
            _cachedModifications = new Dictionary<int, IEnumerable<TariffModificationDto>>();
        }

        public override Task ExecuteConfirmCommand()
        {
            // The DTO is turned into a CustomTariffModification, so the caller receives an
            // ITariffModification rather than the API type; with nothing picked, Modification is
            // null.
            CloseDialogOnSuccess(new SelectServiceParam
            {
                ServiceId = SelectedService.Id,
                Modification = SelectedModification != null
                ? new CustomTariffModification(SelectedModification.Id, SelectedModification.Title, SelectedModification.Price, SelectedModification.TariffId) : null
            });

            return base.ExecuteConfirmCommand();
        }

        /// <summary>
        /// Runs from the SelectedService setter; when the tariff's list is already cached nothing
        /// is awaited, so the method finishes before the setter returns and the next line of
        /// OnDialogOpen sees the new list.
        /// </summary>
        private async void ServiceSelected()
        {
            // Clearing the selection leaves the previous title and modification list in place.
            if (SelectedService == null)
            {
                return;
            }

            // The selection is captured before any await so it can be compared with a newer
            // selection later; the tariff is the one the service's rate schedule gives for the
            // current time.
            ServiceViewModel service = SelectedService;
            (int tariffId, string title) = Telvidor.Data.Schedule.ServiceScheduleManager.GetTariffByTime(System.DateTime.Now, _serviceStore.GetSchedueByServiceId(SelectedService.Id)
                .RateScheduleItems);

            if (!_cachedModifications.ContainsKey(tariffId))
            {
                IEnumerable<TariffModificationDto> modifications = await _apiClient.GetTariffModifications(tariffId);

                _cachedModifications[tariffId] = modifications;

                // If another service was picked while the request ran, this stale result is cached
                // but not shown; the newer selection's own call updates the bindings.
                if (service != SelectedService)
                {
                    return;
                }
            }

            CurrentTariffTitle = title;

            Modifications = _cachedModifications[tariffId].ToList();
            // The pending modification is applied here because, when the list had to be fetched,
            // only now is it available.
            if (_pendingModification != null)
            {
                SelectedModification = Modifications.FirstOrDefault(f => f.Id == _pendingModification.Id);
                _pendingModification = null;
            }
            // Notifications are raised after both the list and the restored modification are set,
            // so CanConfirm and ModificationIsEmpty are evaluated against the new state.
            OnPropertyChanged(nameof(Modifications));
            OnPropertyChanged(nameof(CurrentTariffTitle));
            OnPropertyChanged(nameof(CanConfirm));
            OnPropertyChanged(nameof(ModificationIsEmpty));
        }

        public override void OnDialogOpen(SelectServiceParam model)
        {
            // A ServiceId of 0 means nothing is preselected, and the dialog opens blank.
            if (model.ServiceId != 0)
            {
                // This must be stored before SelectedService is assigned, because that assignment
                // starts ServiceSelected, which consumes it.
                _pendingModification = model.Modification;
                SelectedService = Services.FirstOrDefault(f => f.Id == model.ServiceId);

                // When the variants still need fetching from the API, the pending variant is
                // applied once the selection above has loaded them.
                SelectedModification = Modifications?.FirstOrDefault(f => f.Id == model.Modification?.Id);
            }
        }
    }

    public class SelectServiceParam
    {
        public int ServiceId { get; set; }
        public int TariffId { get; set; }
        public Telvidor.Data.Schedule.ITariffModification Modification { get; set; }
    }
}
