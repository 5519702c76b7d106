/*
 * Declares async management of services: rate schedules by service id, full, desktop and paged
 * searchable listings, and creation, update and interval changes reported as Result.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IServiceApiService
    {
        Task<RateScheduleDto> GetServiceRateSchedule(int serviceId);
        Task<IEnumerable<GetServiceDto>> GetAllServices();
        Task<IEnumerable<DesktopServiceDto>> GetDektopServices();
        Task<PaginationObject<GetServiceDto>> GetServices(int currentPage, int pageSize, string searchingString);
        Task<Result> CreateService(ServiceRequestDto serviceDto);
        Task<Result> UpdateService(ServiceRequestDto serviceDto);
        /// <summary>
        /// Deletion reports a plain bool rather than a Result, so callers get no message on
        /// failure.
        /// </summary>
        Task<bool> DeleteService(int id);
        Task<Result> UpdateIntervals(IntervalUpdatingRequest intervalUpdatingRequest);
    }
}
