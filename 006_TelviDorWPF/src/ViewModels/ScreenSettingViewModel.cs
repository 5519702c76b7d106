/*
 * Loads the customer-screen settings from the API, copies their media into the media child view
 * model, and sends edits back. The constructor starts a load and binds SaveCommand to SaveData.
 * Setting and the media list are the state that load and save share. A save builds one update DTO
 * from Setting and the media items, reading file bytes only for changed images. On success it also
 * saves the terminal screen configuration, shows a notice and reloads, so the view then reflects
 * the server's data.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services.Notification;
using Prism.Commands;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.IO;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.ViewModels
{
    public class ScreenSettingViewModel : ViewModelBase, ISettingNavigationViewModel
    {
        private readonly IApiClient _apiClient;
        private readonly INotificationService _notificationService;
        public CustomerScreenSettingDto Setting { get; set; }

        private readonly ScreenMediaSettingViewModel _customerScreenMediaViewModel;
        public ScreenMediaSettingViewModel MediaViewModel
        {
            get
            {
                return _customerScreenMediaViewModel;
            }
        }

        public TerminalScreenConfigurationViewModel TerminalScreenConfigurationViewModel { get; }

        public ScreenSettingViewModel(IApiClient apiClient,
            INotificationService notificationService,
            ScreenMediaSettingViewModel customerScreenMediaViewModel,
            TerminalScreenConfigurationViewModel terminalScreenConfigurationViewModel)
        {
            _apiClient = apiClient;
            _notificationService = notificationService;

            _customerScreenMediaViewModel = customerScreenMediaViewModel;
            TerminalScreenConfigurationViewModel = terminalScreenConfigurationViewModel;

            // The load is started without awaiting, so Setting stays null until the API call
            // returns.
            LoadData();

            SaveCommand = new DelegateCommand(async () =>
            {
                await SaveData();
            });
        }

        public async Task LoadData()
        {
            Setting = await _apiClient.GetScreenSetting();

            MediaViewModel.MediaList.Clear();
            // Clearing first keeps repeated loads, such as the reload after each save, from
            // duplicating items. The rebuilt items are ordered by Id.
            MediaViewModel.MediaList.AddRange(Setting.MediaList.Select(t => new ScreenMediaItemViewModel(t.Id, t.Path, t.Duration, t.Priority, t.IsActive, t.Hash)).OrderBy(t => t.Id));
            // Setting is an auto-property that raises no change notice itself, so bindings are
            // told here.
            OnPropertyChanged(nameof(Setting));
        }

        public async Task SaveData()
        {
            // Setting is still null before the first load has finished, and saving then does
            // nothing.
            if (Setting == null)
            {
                return;
            }

            // Only items with IsImageChanged carry file bytes read from their Path. The others
            // send a null Image with ImageChanged false, and the removed Ids come from the media
            // view model.
            UpdateCustomerScreenSettingDto dto = new UpdateCustomerScreenSettingDto
            {
                DisplayChange = Setting.DisplayChange,
                DisplayDiscount = Setting.DisplayDiscount,
                Id = Setting.Id,
                RemovedMedialListId = MediaViewModel.RemovedMediaListId,
                MediaList = MediaViewModel.MediaList.Select(t => new UpdateCustomerScreenMediaDto
                {
                    Duration = t.Duration,
                    Format= t.Format,
                    Hash = t.Hash,
                    Id = t.Id,
                    Image = t.IsImageChanged ? File.ReadAllBytes(t.Path) : null,
                    ImageChanged = t.IsImageChanged,
                    IsActive = t.IsActive,
                    Path = t.Path,
                    Priority = t.Priority
                })
            };

            ResponseModel res = await _apiClient.UpdateScreenSetting(dto);

            // The terminal screen configuration is saved only after the screen setting update
            // succeeds. On failure nothing else runs, with no notice and no reload.
            if (res.IsSuccess)
            {
                await TerminalScreenConfigurationViewModel.SaveSetting();
                _notificationService.ShowNotificationWhenSuccess();

                // Rebuilds Setting and the media items from the server's response after a save.
                await LoadData();
            }
        }

        #region ISettingNavigationViewModel Impelementation 
        public string PageId { get; } = "717A8F94-EDA4-4CA9-AE30-7A84B6AC7AB0";

        public string PageTitle => Resources.CustomerScreen;

        public ICommand SaveCommand { get; set; }
        #endregion
    }
}
