/*
 * Declares create, update, delete and lookup operations for Service entities, along with a paged
 * search and a rate-schedule query by service id.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IServiceService
    {
        /// <summary>
        /// beforeSave is optional and typed as an Action over the domain Service entity, so a
        /// caller can pass a delegate that receives that entity. Update takes the same parameter.
        /// </summary>
        Task Create(ServiceRequestDto serviceDto, System.Action<TelviDor.Domain.Entities.Service> beforeSave = null);
        Task Update(ServiceRequestDto serviceDto, System.Action<TelviDor.Domain.Entities.Service> beforeSave = null);
        Task Delete(int id);
        Task<TelviDor.Domain.Entities.Service> GetById(int id);
        Task<List<GetServiceDto>> GetAllServices();
        Task<PaginationObject<GetServiceDto>> GetServices(int currentPage, int pageSize, string searchingString);
        Task<RateScheduleDto> GetServiceRateSchedule(int serviceId);
        
        public Task<List<DesktopServiceDto>> GetDesktopServices();
    }
}
