/*
 * At startup, validates the server key and derives the activation state from it: an invalid key
 * forces an expired activation with an error message, while a valid key has the service take the
 * activation key from the local server and then check it with the remote server. ActiveTo and the
 * error message are logged in either case.
 */
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Services.Activation;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class ServerActivationTimeHostedService : CustomHostedService
    {
        private readonly IServerActivationService _serverActivationService;
        private readonly ILogger<ServerActivationTimeHostedService> _logger;

        public ServerActivationTimeHostedService(
            IServerActivationService serverActivationService,
            ILogger<ServerActivationTimeHostedService> logger
        )
        {
            _serverActivationService = serverActivationService;
            _logger = logger;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            // Must complete first because IsServerKeyValid is read right after it.
            await _serverActivationService.CheckServerKey();
            
            if (!_serverActivationService.IsServerKeyValid)
            {
                _serverActivationService.ForceSet(new ServerActivationDto()
                {
                    ErrorMessage = "Server key is not valid",
                    ServerAcivationExpired = ServerActivationExpired.Expired
                });
            }
            else
            {
                _serverActivationService.CheckAndSetActivationKeyFromLocalServer();
                await _serverActivationService.CheckActivationKeyFromRemoteServer();
            }

            _logger.LogInformation($"{_serverActivationService.ServerActivation.ActiveTo} - {_serverActivationService.ServerActivation.ErrorMessage}");
        }
    }
}
