/*
 * Holds cancel-reason view models, seeded by Initialize and rebuilt from the API client each time
 * the SignalR service raises its reload event, until Dispose unsubscribes. Each refresh builds a
 * new list and swaps the reference under a lock rather than editing the existing one.
 */
using TelviDor.API;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class CancelReasonsStore : IDisposable
    {
        private readonly IApiClient _apiClient;
        private readonly SignalRService _signalRService;
        private List<CancelReasonViewModel> _reasons;

        public IReadOnlyCollection<CancelReasonViewModel> Reasons => _reasons;

        public CancelReasonsStore(IApiClient apiClient, SignalRService signalRService)
        {
            _apiClient = apiClient;
            _signalRService = signalRService;
            _reasons = new List<CancelReasonViewModel>();
            _signalRService.ReloadCancelReasonsEvent += _signalRService_ReloadCancelReasonsEvent;
        }


        private void _signalRService_ReloadCancelReasonsEvent()
        {


            Load();
        }

        /// <summary>
        /// A null argument leaves the current list unchanged, while an empty sequence replaces it
        /// with an empty list.
        /// </summary>
        public void Initialize(IEnumerable<Shared.DTO.GetCancelReasonDisplayDto> cancelReasons)
        {
            if (cancelReasons == null)
                return;

            lock (this)
            {


                _reasons = cancelReasons.Select(t => new CancelReasonViewModel(t)).ToList();
            }
        }

        private async Task Load()
        {
            var x = await _apiClient.GetAllCancelReasons();
            // A null API result keeps the previous reasons.
            if (x == null)
                return;

            lock (this)
            {


                _reasons = x.Select(t => new CancelReasonViewModel(t)).ToList();
            }
        }

        /// <summary>
        /// Returns false when no reason is active, including when nothing has been loaded yet.
        /// </summary>
        public bool ShouldOpenModal()
        {
            return _reasons.Any(t=>t.IsActive);
        }

        public void Dispose()
        {
           
            _signalRService.ReloadCancelReasonsEvent -= _signalRService_ReloadCancelReasonsEvent;
        }
    }


}
