/*
 * Declares device-app calls that list all permissions, create or update devices from one panel
 * DTO, and read the subscription plan wrapped in a Result.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IAppDeviceService
    {
        Task<IEnumerable<AppPermision>> GetAllPermissions();
        Task CreateOrUpdateDeivces(PanelDeviceAppDto panelDeviceAppDto);
        Task<Result<SubscriptionPlan>> GetSubscriptionPlan();
    }
}
