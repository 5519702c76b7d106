/*
 * Caches desktop services as view models for lookups by id. Initialize fills the list, and Reload
 * replaces it whenever SignalR pushes a reload event. Both swap in a new list under a lock instead
 * of editing the old one, so a caller already enumerating Services keeps the previous list.
 * Dispose unsubscribes from the reload event.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class ServiceStore : IDisposable
    {
        private readonly IApiClient _apiClient;
        private readonly SignalRService _signalRService;

        private List<ServiceViewModel> _services;

        public IEnumerable<ServiceViewModel> Services => _services;

        /// <summary>
        /// The filter runs at enumeration time, against whichever list is current then.
        /// </summary>
        public IEnumerable<ServiceViewModel> ActiveServices => _services.Where(t => t.IsActive);

        public ServiceStore(IApiClient apiClient, SignalRService signalRService)
        {
            _apiClient = apiClient;
            _signalRService = signalRService;
            _services = new List<ServiceViewModel>();

            _signalRService.ReloadServiceEvent += ReloadServiceEventHandler;
        }

        private void ReloadServiceEventHandler()
        {
            // The reload is not awaited, so the handler returns before the list changes.
            Reload();
        }

        public void Initialize(IEnumerable<DesktopServiceDto> desktopServiceDtos)
        {
            // Null input leaves the current list untouched.
            if (desktopServiceDtos == null)
                return;

            lock (this)
            {
                _services = desktopServiceDtos.Select(s => new ServiceViewModel(s)).ToList();
            }
        }
        private async Task Reload()
        {
            var desktopServiceDtos = await _apiClient.GetDektopServices();
            lock (this)
            {
                _services = desktopServiceDtos.Select(s => new ServiceViewModel(s)).ToList();
            }
        }

        /// <summary>
        /// Returns null when the id is unknown or the service is inactive.
        /// </summary>
        public ServiceViewModel GetActiveService(int serviceId)
        {
            return ActiveServices.FirstOrDefault(t => t.Id == serviceId);
        }

        /// <summary>
        /// Unlike GetActiveService, this also searches inactive services; it returns null when the
        /// id is missing.
        /// </summary>
        public RateScheduleViewModel GetSchedueByServiceId(int serviceId)
        {
            return _services.FirstOrDefault(f => f.Id == serviceId)?.RateSchedule;
        }

        public void Dispose()
        {
            _signalRService.ReloadServiceEvent -= ReloadServiceEventHandler;
        }

    }
}
