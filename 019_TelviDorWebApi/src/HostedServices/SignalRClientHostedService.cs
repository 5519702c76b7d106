/*
 * At start-up, sends a greeting over the synchronization HTTP client and reports the server build
 * version when one is stored. It then starts the SignalR hub connection with retries in the
 * background.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.Services;
using TelviDor.Synchronization.Api;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace TelviDor.WebApi.HostedServices
{
    public class SignalRClientHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _factory;

        public SignalRClientHostedService(IServiceScopeFactory factory)
        {
            _factory = factory;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            IRegEditValueProvider regEditValueProvider;

            using (var scope = _factory.CreateScope())
            {
                regEditValueProvider = scope.ServiceProvider.GetRequiredService<IRegEditValueProvider>();

                var client = scope.ServiceProvider.GetRequiredService<SynchronizationHttpClient>();

                // Any failure of the version read, the greeting or the version post is swallowed,
                // so start-up and the hub connection go ahead without them.
                try
                {
                    var version = regEditValueProvider.GetServerBuildVersion();
                    
                    await client.FireAndForget("hello");

                    if (!String.IsNullOrWhiteSpace(version))
                    {
                        // The post is started but not awaited, so its outcome is not observed
                        // here.
                        client.PostAsync("desktop/company/version",
                            new StringContent(JsonConvert.SerializeObject(new VersionUpdateRequest(version)), Encoding.UTF8,
                                "application/json"));
                    }
                }
                catch
                {

                }

                var signalRClient = scope.ServiceProvider.GetRequiredService<SynchronizationHubClient>();

                // The connect-with-retry runs on the thread pool and its result is discarded, so
                // StartAsync returns without waiting for the hub to connect.
                _ = Task.Run(async () =>
                {
                    var result = await signalRClient.ConnectWithRetryAsync();
                    return result;
                });
            }
        }


        public record VersionUpdateRequest(string Version);
    }
}
