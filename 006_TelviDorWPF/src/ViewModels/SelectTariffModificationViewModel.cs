/*
 * Backs a dialog that lists the modifications of the tariff behind a service item's current
 * interval and returns the one the user picks.
 */
using Telvidor.Data.Schedule;
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class TariffModificationParam
    {
        public OrderServiceItemViewModel ServiceItemViewModel { get; set; }
        public TariffModificationDto TariffModification { get; set; }
    }

    public class SelectTariffModificationViewModel : ItemDialogViewModelBase<TariffModificationParam>
    {
        private readonly IApiClient _apiClient;
        private TariffModificationDto _selectedMofication;

        public ObservableCollection<TariffModificationDto> Modifications { get; set; }
        public TariffModificationDto SelectedModification
        {
            get { return _selectedMofication; }
            set { SetProperty(ref _selectedMofication, value, () => OnPropertyChanged(nameof(CanConfirm))); }
        }

        public override bool CanConfirm => SelectedModification != null;
        public SelectTariffModificationViewModel(ModalNavigationStore storeBase, IApiClient apiClient)
            : base(storeBase)
        {
            _apiClient = apiClient;
            Modifications = new ObservableCollection<TariffModificationDto>();
        }

        /// <summary>
        /// Modifications are fetched only when the item has a current interval. Without one the
        /// list stays empty, so nothing can be selected and CanConfirm stays false.
        /// </summary>
        public async override void OnDialogOpen(TariffModificationParam model)
        {
            if (model.ServiceItemViewModel.CurrentInterval != null)
            {
                var items = await _apiClient.GetTariffModifications(model.ServiceItemViewModel.CurrentInterval.TariffId);
                Modifications.AddRange(items);
            }

            // base.OnDialogOpen runs only after the request finishes and the list is filled.
            base.OnDialogOpen(model);
        }

        public override Task ExecuteConfirmCommand()
        {
            // Only the chosen modification is returned; ServiceItemViewModel is left unset in the
            // result.
            CloseDialogOnSuccess(new TariffModificationParam { TariffModification = SelectedModification });
            return base.ExecuteConfirmCommand();
        }
    }
}
