/*
 * Reads and saves the customer screen setting. The write takes an update DTO and returns a Result,
 * while the read returns a separate DTO type.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICustomerScreenApiService
    {
        Task<Result> UpdateScreenSetting(UpdateCustomerScreenSettingDto updateCustomerScreenSettingDto);

        Task<CustomerScreenSettingDto> GetScreenSetting();
    }
}
