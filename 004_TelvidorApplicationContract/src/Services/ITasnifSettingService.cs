using TelviDor.Domain.Entities;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    /// <summary>
    /// Same asynchronous get and update contract as the stop-list service, for TasnifSetting.
    /// </summary>
    public interface ITasnifSettingService
    {
        Task<TasnifSetting> GetAsync();
        Task<TasnifSetting> UpdateAsync(TasnifSetting setting);
    }
}
