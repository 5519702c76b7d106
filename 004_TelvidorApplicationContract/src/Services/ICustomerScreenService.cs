/*
 * Declares reading the customer screen setting and updating it from a separate update DTO.
 */
using TelviDor.Shared.DTO;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ICustomerScreenService
    {
        Task UpdateCustomerScreenSetting(UpdateCustomerScreenSettingDto updateCustomerScreenSettingDto);
        Task<CustomerScreenSettingDto> GetCustomerScreenSetting();
    }
}
