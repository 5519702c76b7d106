/*
 * Fetches the server activation status, shows a notification that matches its state, and stores
 * the remaining extra time and expiry state on the UI dispatcher. When that state is nonzero, a
 * background loop lowers Cutdown by one minute each minute and raises CutdownChanged. When it
 * reaches zero, the loop waits a minute and rechecks the license once. _startCutdown keeps a
 * second loop from starting, and clearing _cutdown ends the running one.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Services.Notification;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.Stores;

public class LicenseStore : IDisposable
{
    public TimeSpan Cutdown { get; set; }
    /// <summary>
    /// True for any state other than the enum's zero value.
    /// </summary>
    public bool ShowCutdown => ServerAcivationExpired != 0;

    public event Action<TimeSpan>? CutdownChanged;
    public event Action<bool>? ShowCutdownChanged;

    public ServerAcivationExpired ServerAcivationExpired { get; set; }
    bool _cutdown = true;
    bool _startCutdown = false;
    private readonly IMagicApiService _magicApiService;
    private readonly INotificationService _notificationService;

    public LicenseStore(IMagicApiService magicApiService, INotificationService notificationService)
    {
        _magicApiService = magicApiService;
        _notificationService = notificationService;
    }

    public async Task CheckLicense()
    {
        var result = await _magicApiService.GetServerActivationDto();
        CheckLicenseInner(result);
    }


    public async Task RecheckLicense()
    {
        var result = await _magicApiService.CheckServerActivationKey();
        if (result.IsSuccess && result.Value is not null)
        {
            CheckLicenseInner(result.Value);
        }
    }

    /// <summary>
    /// Dispatcher.Invoke runs synchronously, so CheckActiveTo has stored the new state before
    /// ShowCutdown is read below.
    /// </summary>
    private void CheckLicenseInner(ServerActivationDto dto)
    {
        Application.Current.Dispatcher.Invoke( () => { Notificate(dto); });
        Application.Current.Dispatcher.Invoke(() => { CheckActiveTo(dto); });

        if (ShowCutdown)
        {
            if (!_startCutdown)
            {
                _cutdown = true;
                _startCutdown = true;
                Task.Run(StartCutdown);
            }
        }
        else
        {
            _startCutdown = false;
            _cutdown = false;
        }
    }

    private void CheckActiveTo(ServerActivationDto dto)
    {
        Cutdown = dto.AdditionalTimeRemain;
        ServerAcivationExpired = dto.ServerAcivationExpired;
        ShowCutdownChanged?.Invoke(ShowCutdown);
    }

    private void Notificate(ServerActivationDto dto)
    {
        if (dto.ServerAcivationExpired == ServerAcivationExpired.Ended)
        {
            // Whole days left, counting both periods; for example, 3 days plus 2.5 extra days
            // truncates to 5, which warns, while 7 or more shows nothing.
            var daysRemain = (int)(dto.DaysRemain + dto.AdditionalTimeRemain.TotalDays);
            if (daysRemain < 7)
            {
                var isAbouToExpired = Properties.Resources.LicenseIsAboutToExpire + "  " + Properties.Resources.DaysLeft;
                _notificationService.ShowNotificationWhenWarning(string.Format(isAbouToExpired, daysRemain), 5);
            }
            else
            {
                return;
            }
        }
        else if (dto.ServerAcivationExpired == ServerAcivationExpired.AdditionalTimeStart)
        {
            // Truncated, so less than one full day of extra time shows the message that the app
            // stops working tomorrow.
            var daysExpierd = (int)dto.AdditionalTimeRemain.TotalDays;

            if (daysExpierd <= 0)
            {
                _notificationService.ShowNotificationWhenError(Properties.Resources.LicenseHasExpired + "," + Properties.Resources.AppWillDontWorkTomorrow, 5);
            }
            else
            {
                var expierd = Properties.Resources.LicenseHasExpired + " " + Properties.Resources.DaysLeft;
                _notificationService.ShowNotificationWhenError(string.Format(expierd, daysExpierd, 5), 5);
            }
        }
        else if (dto.ServerAcivationExpired == ServerAcivationExpired.Expired)
        {
            _notificationService.ShowNotificationWhenError(Properties.Resources.LicenseHasExpired, 10);
        }
    }
    /// <summary>
    /// Subtracts a minute before the first wait, so the first value reported is already one minute
    /// lower. No CutdownChanged event is raised for the final zero or negative value.
    /// </summary>
    private async Task StartCutdown()
    {
        var oneMinute = TimeSpan.FromMinutes(1);
        while (_cutdown)
        {
            Cutdown = Cutdown.Add(-oneMinute);
            if (Cutdown <= TimeSpan.Zero)
            {
                _cutdown = false;
                await Task.Delay(oneMinute);
                await RecheckLicense();
                break;
            }
            CutdownChanged?.Invoke(Cutdown);
            await Task.Delay(oneMinute);
        }
    }

    /// <summary>
    /// Only clears the flag, so a running loop stops after its current one-minute delay ends.
    /// </summary>
    public void Dispose() =>
        _cutdown = false;
}
