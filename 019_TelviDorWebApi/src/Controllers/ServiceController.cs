/*
 * Manages service catalogue entries over HTTP and keeps connected clients in step by broadcasting
 * a RELOAD_SERVICES message through the SignalR hub after each create, update and delete. Reads go
 * straight to the service layer. Writes that carry a classification code are first checked against
 * the registry lookup, and the matching package's Russian and Latin names reach the service
 * through a callback that sets them on the entity being saved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.SignalR;

namespace TelviDor.WebApi.Controllers
{
    public class ServiceController : BaseController
    {
        private readonly IServiceService _serviceService;
        private readonly ITasnifProductValidator _tasnifProductValidator;
        private readonly IHubContext<CommonHub> _hubContext;

        public ServiceController(IServiceService serviceService, ITasnifProductValidator tasnifProductValidator, IHubContext<CommonHub> hubContext)
        {
            _serviceService = serviceService;
            _tasnifProductValidator = tasnifProductValidator;
            _hubContext = hubContext;
        }

        [HttpGet("{id}/schedule")]
        public Task<RateScheduleDto> GetServiceRateSchedule(int id)
        {
            return _serviceService.GetServiceRateSchedule(id);
        }

        [HttpGet("all")]
        public Task<System.Collections.Generic.List<GetServiceDto>> GetAll()
        {
            return _serviceService.GetAllServices();
        }
        
        [HttpGet("desktop")]
        public Task<System.Collections.Generic.List<DesktopServiceDto>> GetAllDesktopService()
        {
            return _serviceService.GetDesktopServices();
        }

        [HttpGet]
        public Task<PaginationObject<GetServiceDto>> Get(int currentPage, int pageSize, string searchingString)
        {
            return _serviceService.GetServices(currentPage, pageSize, searchingString);
        }

        [HttpPost]
        public async Task<IActionResult> Create(ServiceRequestDto serviceDto)
        {
            // Both names stay null when no classification code is given, so the saved entity then
            // carries no package names.
            string packageRu = null;
            string packageUz = null;
            if (!string.IsNullOrWhiteSpace(serviceDto.Icps))
            {
                // A registry failure is returned as is with status 400. The code must then equal
                // an entry's Mxik exactly, else fail code 151, and the package code must be
                // present and equal a package Code rendered as text, else 152; for example
                // PackageCode "12" matches a package whose Code is 12.
                var tasnifProduct =
                    await _tasnifProductValidator.GetMxikInfoByIcps(serviceDto.Icps);
                if (!tasnifProduct.IsSuccess) return BadRequest(tasnifProduct);
                
                var mxik = tasnifProduct.Value.FirstOrDefault(t => t.Mxik == serviceDto.Icps);
                if (mxik == null) return BadRequest(Result.CreateFail(151));

                if (string.IsNullOrWhiteSpace(serviceDto.PackageCode)) return BadRequest(Result.CreateFail(152));
                
                var package = mxik.Packages.FirstOrDefault(t => t.Code.ToString() == serviceDto.PackageCode);
                if (package == null) return BadRequest(Result.CreateFail(152));
                packageRu = package.NameRu;
                packageUz = package.NameLat;
            }

            // The lambda captures the locals, so the names found above are assigned whenever the
            // service invokes it on the entity.
            await _serviceService.Create(serviceDto, s =>
            {
                s.PackageCodeRu = packageRu;
                s.PackageCodeUz = packageUz;
            });
            // The broadcast follows the awaited save, so clients reload only after it completes;
            // if the save throws, no message is sent.
            await _hubContext.Clients.All.SendAsync("RELOAD_SERVICES");
               
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update(ServiceRequestDto serviceDto)
        {
            var service = await _serviceService.GetById(serviceDto.Id);
            // Starting from the stored names lets an unchanged code pair keep them without a
            // registry call.
            string packageRu = service.PackageCodeRu;
            string packageUz = service.PackageCodeUz;
            // The registry is consulted only when the classification code or the package code
            // differs from the stored one. Otherwise the stored names are passed to the update.
            if (service.Icps != serviceDto.Icps || service.PackageCode != serviceDto.PackageCode)
            {
                // Once either code differs, the old names are dropped; if either new code is blank
                // they stay null, so clearing Icps removes both names instead of keeping stale
                // ones.
                packageRu = null;
                packageUz = null;
                if (!string.IsNullOrWhiteSpace(serviceDto.Icps) && !string.IsNullOrWhiteSpace(serviceDto.PackageCode))
                {
                    var tasnifProduct =
                        await _tasnifProductValidator.GetMxikInfoByIcps(serviceDto.Icps);
                    if (!tasnifProduct.IsSuccess) return BadRequest(tasnifProduct);

                    var mxik = tasnifProduct.Value.FirstOrDefault(t => t.Mxik == serviceDto.Icps);
                    if (mxik == null) return BadRequest(Result.CreateFail(151));

                    if (string.IsNullOrWhiteSpace(serviceDto.PackageCode)) return BadRequest(Result.CreateFail(152));

                    var package = mxik.Packages.FirstOrDefault(t => t.Code.ToString() == serviceDto.PackageCode);
                    if (package == null) return BadRequest(Result.CreateFail(152));
                    packageRu = package.NameRu;
                    packageUz = package.NameLat;
                }
            }

            await _serviceService.Update(serviceDto, s =>
            {
                s.PackageCodeRu = packageRu;
                s.PackageCodeUz = packageUz;
            });
            await _hubContext.Clients.All.SendAsync("RELOAD_SERVICES");
            
            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            await _serviceService.Delete(id);
            // Delete answers 204 with no body after notifying clients.
            await _hubContext.Clients.All.SendAsync("RELOAD_SERVICES");
            return NoContent();
        }
    }
}
