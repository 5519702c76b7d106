/*
 * Lets the user choose which connected display serves as the second screen and whether it is
 * configured. Both values are loaded from the application settings on construction and written
 * back in SaveSetting.
 */
using TelviDor.WPF.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelviDor.WPF.ViewModels
{
    public class TerminalScreenConfigurationViewModel : ViewModelBase
    {
        private readonly IApplicationSettingService _applicationSettingService;

        private string _selectedScreen;

        public IEnumerable<string> Screens { get; set; }

        public string SelectedScreen
        {
            get { return _selectedScreen; }
            set { SetProperty(ref _selectedScreen, value); }
        }

        public bool IsConfigured { get; set; }


        public TerminalScreenConfigurationViewModel(IApplicationSettingService applicationSettingService)
        {
            _applicationSettingService = applicationSettingService;

            // A missing SecondScreenConfig is created first, so the reads below and SaveSetting
            // always have an object to use.
            if (_applicationSettingService.ApplicationSetting.SecondScreenConfig == null)
            {
                _applicationSettingService.ApplicationSetting.SecondScreenConfig = new SecondScreenConfig();
            }
            // Device names of the displays attached now; Select is lazy, so Screen.AllScreens is
            // read again each time the sequence is enumerated.
            Screens = Screen.AllScreens.Select(t => t.DeviceName);
            // A stored display name that matches no current device leaves SelectedScreen null.
            SelectedScreen = Screens.FirstOrDefault(t => t == _applicationSettingService.ApplicationSetting.SecondScreenConfig.DisplayName);
            IsConfigured = _applicationSettingService.ApplicationSetting.SecondScreenConfig.IsConfigured;
        }

        public async Task SaveSetting()
        {
            // Both values are copied into the shared settings object before the service is asked
            // to update the stored settings.
            _applicationSettingService.ApplicationSetting.SecondScreenConfig.IsConfigured = IsConfigured;
            _applicationSettingService.ApplicationSetting.SecondScreenConfig.DisplayName = SelectedScreen;
            await _applicationSettingService.UpdateApplicationSetting(true);
        }

    }

}
