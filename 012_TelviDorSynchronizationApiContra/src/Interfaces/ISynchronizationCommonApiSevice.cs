/*
 * Declares a single async call that sends a TelegramSettingSync and returns no value.
 */
using TelviDor.Synchronization.Api.Contracts.Models;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface ISynchronizationCommonApiSevice
    {
        Task UpdateTelegramSetting(TelegramSettingSync telegramSettingSync);
    }
}
