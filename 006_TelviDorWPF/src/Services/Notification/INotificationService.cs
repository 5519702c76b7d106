/*
 * Declares user-facing notifications. Most are fixed messages for specific events such as login,
 * logout, saved settings or shift changes. Three general ones cover success, error and warning.
 */
using TelviDor.WPF.Models;

namespace TelviDor.WPF.Services.Notification
{
    public interface INotificationService
    {
        void ShowNotificationWhenLogin(Account account);
        void ShowNotificationWhenLogout();
        void ShowNotificationWhenSavePrinter();
        void ShowNotificationWhenNotUpdateFiles();
        void ShowNotificationWhenShiftClosedOrOpened(bool opened);
        void ShowNotificationWhenTvStyleSaved();
        void ShowNotificationWhenIncomeCapitalized();
        void ShowNotificationWhenCallCenterCreateMovement();
        /// <summary>
        /// The three general methods take an optional message and a display time that defaults to 5
        /// seconds, so a caller can omit both.
        /// </summary>
        void ShowNotificationWhenSuccess(string messsage = null, int seconds= 5);
        void ShowNotificationWhenError(string error = null, int seconds= 5);
        void ShowNotificationWhenWarning(string error=null, int seconds= 5);
    }
}
