/*
 * Contract for asking the server to check an activation key, which returns a CheckKeyDto.
 */
using TelviDor.WebApi.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Activation
{
    public interface IActivationApiService
    {
        Task<CheckKeyDto> CheckActivationDataFromServer(string key);
    }
}
