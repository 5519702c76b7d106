/*
 * Contract for the remote activation check-key call, registered as a transient service.
 */
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.Validation;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Activation
{
    public interface IActivationApiService : ITransientService
    {
        Task<CheckKeyDto> CheckActivationDataFromServer(string key);
    }
}
