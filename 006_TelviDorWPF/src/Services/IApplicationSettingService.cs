/*
 * Contract for holding the AppSetting and loading or saving it asynchronously. It also changes the
 * background image and the order completion settings, and reports success as a bool. It raises
 * separate events when the settings or the image change or when styles finish loading.
 */
using System;
using System.Threading.Tasks;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;

namespace TelviDor.WPF.Services
{
    public interface IApplicationSettingService
    {
        #region Events

        event Action SettingChanged;

        event Action ImageChanged;

        event Action StyleLoaded;

        #endregion

        #region Initial and Update

        AppSetting ApplicationSetting { get; set; }

        Task LoadSetting();

        Task<bool> UpdateApplicationSetting();

        #endregion

        Task<bool> ChangeBackgroundImage(string imagePath);

        Task<bool> ChangeOrderCompleteSetting(OrderCompleteSettingCollection orderCompleteSettings);
    }
}
