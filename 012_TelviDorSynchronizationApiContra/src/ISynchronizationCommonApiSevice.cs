/*
 * Declares a single call that pushes Telegram settings and returns no result.
 */
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface ISynchronizationCommonApiSevice
    {
        Task UpdateTelegramSetting(TelegramSettingSync telegramSettingSync);
    }
}
