/*
 * View model for a dialog that creates a hall layout or edits an existing one. The constructor
 * starts loading every hall into Halls and keeps that task. OnDialogOpen waits for the task before
 * matching the layout's HallId, so the matching hall can be preselected. A nonzero _id after
 * opening means edit mode. A null model leaves _id at 0, which means create mode.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public sealed class CreateUpdateHallLayoutViewModel : ItemDialogViewModelBase<GetHallLayoutDto>
    {
        /// <summary>
        /// Id of the layout being edited. It is set only by OnDialogOpen, and it stays 0 when the
        /// dialog opens without a layout.
        /// </summary>
        private int _id;
        /// <summary>
        /// Hall-loading task started in the constructor. OnDialogOpen awaits it so that Halls is
        /// filled before the hall lookup runs.
        /// </summary>
        private Task _task;
        private readonly IApiClient _apiClient;

        private string _comment;
        private Hall _selectedHall;

        public ObservableCollection<Hall> Halls { get; set; }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public Hall SelectedHall
        {
            get => _selectedHall;
            // Raising CanConfirm here lets the confirm button enable as soon as a hall is picked.
            set => SetProperty(ref _selectedHall, value, () => OnPropertyChanged(nameof(CanConfirm)));
        }

        public override bool CanConfirm => SelectedHall != null;

        public CreateUpdateHallLayoutViewModel(ModalNavigationStore modalNavigationStore,
            IApiClient apiClient) : base(modalNavigationStore)
        {
            _apiClient = apiClient;
            Halls = new ObservableCollection<Hall>();
            _task = Load();
        }

        public override async Task ExecuteConfirmCommand()
        {
            var model = new CreateOrUpdateHallLayoutDto
            {
                HallId = SelectedHall.Id,
                Comment = Comment
            };

            Result result = null;
            // Any positive id updates that layout, and anything else creates a new one. Both calls
            // send the same DTO.
            if (_id > 0)
            {
                result = await _apiClient.UpdateHallLayout(
                    _id,
                    model);
            }
            else
            {
                result = await _apiClient.CreateHallLayout(
                    model);
            }

            // The dialog stays open when the call is not successful, so the user can retry.
            if (result.IsSuccess)
            {
                CloseDialogOnSuccess();
            }
        }

        private async Task Load()
        {
            var halls = await _apiClient.GetAllHalls();

            // The halls are added on the UI dispatcher because Halls is an ObservableCollection
            // that the view may be bound to.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Halls.AddRange(halls);
            });
        }

        public override async void OnDialogOpen(GetHallLayoutDto model)
        {
            if (model != null)
            {
                _id = model.Id;
                await _task;

                // FirstOrDefault leaves SelectedHall null when no loaded hall has the model's
                // HallId, and CanConfirm then stays false.
                SelectedHall = Halls.FirstOrDefault(t => t.Id == model.HallId);
            }
        }
    }
}
