/*
 * Runs a licence activation check on a timer: one hour after start and then every five hours, it
 * opens a fresh DI scope, resolves IServerActivationService, runs the local-server key check and
 * then awaits the remote-server check. Using a new scope per run lets scoped services be used from
 * this long-lived background service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.WebApi.Services.Activation;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.HostedServices
{
    public class AutoLicenceCheckHostedService : CustomHostedService
    {
        private Timer _timer;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public AutoLicenceCheckHostedService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public override Task StartAsync(CancellationToken cancellationToken)
        {
            _timer = new Timer(DoWork, null, TimeSpan.FromHours(1), TimeSpan.FromHours(5));
            return Task.CompletedTask;
        }

        private void DoWork(object state)
        {
            // The timer callback is synchronous, so the checks are queued on the thread pool and
            // the callback returns at once without waiting for them.
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var serverActivationService = scope.ServiceProvider.GetRequiredService<IServerActivationService>();
                serverActivationService.CheckAndSetActivationKeyFromLocalServer();
                await serverActivationService.CheckActivationKeyFromRemoteServer();
            });
           
        }
    }
}
