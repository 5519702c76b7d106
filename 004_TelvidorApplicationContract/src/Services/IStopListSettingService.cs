using TelviDor.Domain.Entities;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    /// <summary>
    /// Reads and updates the StopListSetting entity asynchronously; UpdateAsync returns a
    /// StopListSetting.
    /// </summary>
    public interface IStopListSettingService
    {
        Task<StopListSetting> GetAsync();
        Task<StopListSetting> UpdateAsync(StopListSetting setting);
    }
}
