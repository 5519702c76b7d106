/*
 * Holds two codes. The organization code is read once from the registry provider when the store is
 * built. The terminal code arrives later through the SignalR service's TerminalCodeRecieve event,
 * and the store passes that event on to its own TerminalCodeRecieved subscribers.
 */
using System;
using TelviDor.Shared.Services;
using TelviDor.WPF.Services;
using Microsoft.Extensions.Logging;

namespace TelviDor.WPF.Stores
{
    public class InformationStore : IDisposable
    {
        private readonly SignalRService _signalRService;
        private readonly IRegEditValueProvider _regEditValueProvider;

        public event Action TerminalCodeRecieved;

        public string TerminalCode { get; set; }
        public string OrgCode { get; set; }

        public InformationStore(SignalRService signalRService, ILogger<InformationStore> logger, IRegEditValueProvider regEditValueProvider)
        {
            // Subscribing before the registry read means the handler is attached even if that read
            // fails.
            signalRService.TerminalCodeRecieve += SignalRService_TerminalCodeRecieve;
            _signalRService = signalRService;
            _regEditValueProvider = regEditValueProvider;
            try
            {
                OrgCode = _regEditValueProvider.GetOrganizationCode();
            }
            catch (Exception ex)
            {
                // A failed registry read is logged, and OrgCode falls back to "F", so building the
                // store does not throw on this path.
                logger.LogError(ex.ToString());
                OrgCode = "F";
            }
        }

        private void SignalRService_TerminalCodeRecieve(string obj)
        {
            // TerminalCode is set before the event fires, so handlers can read the new value; the
            // event itself carries no arguments.
            TerminalCode = obj;
            TerminalCodeRecieved?.Invoke();
        }

        public void Dispose()
        {
            // Removing the handler attached in the constructor stops the service from holding this
            // store and calling it after disposal.
            _signalRService.TerminalCodeRecieve -= SignalRService_TerminalCodeRecieve;
        }
    }
}
