/*
 * Runs the dialog that creates or edits a tariff together with its list of modifications, up to 10
 * rows. Rows are added and removed through commands. Removed rows that already existed have their
 * ids remembered, so an update can tell the server to delete them. On confirm, invalid rows are
 * filtered out, and either a create or an update with the removed ids is sent.
 */
using TelviDor.API;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class CreateUpdateTariffViewModel : ItemDialogViewModelBase<TariffDto>
    {
        /// <summary>
        /// Holds ids of saved modifications the user removed. It is sent only with updates and is
        /// never cleared during the dialog's life.
        /// </summary>
        private List<int> _removedTariffModifications;
        private readonly IApiClient _apiClient;

        public CreateUpdateTariffViewModel(ModalNavigationStore storeBase, IApiClient apiClient) : base(storeBase)
        {
            Tariff = new TariffDto();
            _apiClient = apiClient;
            _removedTariffModifications = new List<int>();
            Title = TelviDor.WPF.Properties.Resources.CreateNewTariff;
            AddNewRowCommand = new DelegateCommand(AddNewRow);
            Modifications = new ObservableCollection<TariffModificationDto>();
            RemoveModificationCommand = new DelegateCommand<TariffModificationDto>(RemoveModification);
        }

        public TariffDto Tariff { get; set; }

        public ICommand AddNewRowCommand { get; set; }
        public ICommand RemoveModificationCommand { get; set; }
        public ObservableCollection<TariffModificationDto> Modifications { get; set; }

        /// <summary>
        /// A row with Id 0 was never saved, so it is just dropped; only saved rows are recorded for
        /// deletion.
        /// </summary>
        private void RemoveModification(TariffModificationDto tariffModificationDto)
        {
            if (tariffModificationDto.Id > 0)
            {
                _removedTariffModifications.Add(tariffModificationDto.Id);
            }
            Modifications.Remove(tariffModificationDto);
        }

        private void AddNewRow()
        {   
            // Caps the editor at 10 rows; an eleventh add does nothing.
            if (Modifications.Count >= 10)
            {
                return;
            }

            TariffModificationDto tariffModification = new TariffModificationDto();
            Modifications.Add(tariffModification);
        }

        /// <summary>
        /// A blank title or a negative price aborts silently, with no message.
        /// </summary>
        public override async Task ExecuteConfirmCommand()
        {
            if (string.IsNullOrWhiteSpace(Tariff.Title))
            {
                return;
            }

            if(Tariff.Price < 0)
            {
                return;
            }

            // Rows with a blank title or a negative price are left out of the request rather than
            // rejected; a price of 0 is kept.
            Tariff.TariffModifications = Modifications.Where(t => !string.IsNullOrWhiteSpace(t.Title) && t.Price >= 0);

            Result response;

            // Updates need the removed-id list, so they get a separate DTO. Creates send the
            // Tariff object itself with the filtered modifications.
            if (Tariff.Id > 0)
            {
                var requestDto = new UpdateTariffDto()
                {
                    TariffModifications = Tariff.TariffModifications,
                    Id = Tariff.Id,
                    Price = Tariff.Price,
                    RemovedTariffModificationsIdList = _removedTariffModifications,
                    Title = Tariff.Title
                };
                response = await _apiClient.UpdateTariff(requestDto);
            }
            else
            {
                response = await _apiClient.CreateTariff(Tariff);
            }

            // On failure nothing is shown and the dialog stays open.
            if (response.IsSuccess)
            {
                CloseDialogOnSuccess(null);
            }

        }


        /// <summary>
        /// Edit mode copies only Id, Title and Price into a fresh TariffDto and loads the existing
        /// modifications into the editable collection.
        /// </summary>
        public override void OnDialogOpen(TariffDto model)
        {
            if (model != null)
            {
                Title = TelviDor.WPF.Properties.Resources.UpdateTariff;
                Tariff = new TariffDto()
                {
                    Id = model.Id,
                    Title = model.Title,
                    Price = model.Price
                };
                Modifications.AddRange(model.TariffModifications);
            }

            OnPropertyChanged(nameof(Tariff));
        }
    }
}
