/*
 * Registers a singleton SynchronizationHubClient and the SignalRClientHostedService. The factory
 * picks the base URL, where a configured option overrides the constant. It picks the organization
 * code, where a FakeOrgCode setting overrides the registry value, and it reads the server build
 * version. It then builds a HubConnection to the companyHub endpoint that sends these values as
 * request headers. InfinityRetryPolicy keeps automatic reconnection going forever with a random
 * delay between attempts.
 */
using System;
using TelviDor.Shared.Services;
using TelviDor.WebApi.HostedServices;
using TelviDor.WebApi.Models.Options;
using TelviDor.WebApi.Services.WebSocket.Handlers;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace TelviDor.WebApi.HubClient
{
    public static class SignalRHubClientExtension
    {
        public static void AddSignalRClient(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton(service =>
            {
                var url = UrlConstants.SynchronizationUrl;
                var option = service.GetRequiredService<IOptions<SynchronizationOption>>();
                // A blank or whitespace SynchronizationOption.Url leaves the constant URL in
                // place.
                if (string.IsNullOrWhiteSpace(option.Value.Url) == false)
                {
                    url = option.Value.Url;
                }

                var organizationCode = new RegEditValueProvider().GetOrganizationCode();
                // FakeOrgCode takes effect only when the section exists and its value is
                // non-blank; otherwise the registry code is kept.
                if (configuration.GetSection("FakeOrgCode").Exists())
                {
                    var fakeOrgCode = configuration.GetSection("FakeOrgCode").Value;
                    if (!string.IsNullOrWhiteSpace(fakeOrgCode))
                    {
                        organizationCode = fakeOrgCode;
                    }
                }

                var version = new RegEditValueProvider().GetServerBuildVersion() ?? "1.0.0.0";

                // Removes the "/api/v1/" segment so the hub path attaches to the base, e.g.
                // "host/api/v1/" becomes "host" and the hub URL becomes "host/companyHub".
                url = url.Replace("/api/v1/", "");


                var regEditValueProvider = service.GetRequiredService<IRegEditValueProvider>();
                var hubConnection = new HubConnectionBuilder().WithUrl(url + "/companyHub",
                        option => { option.Headers.Add("org-code", organizationCode);
                            option.Headers.Add("api-token", new RegEditValueProvider().GetUniqueServerKeyValue());
                            option.Headers.Add("version", version);
                        })
                    .ConfigureLogging(t => { }).WithAutomaticReconnect(new InfinityRetryPolicy()).Build();
                var synchronizationWebsocketCrudMessageHandler =
                    service.GetRequiredService<ISynchronizationWebsocketCRUDMessageHandler>();
                var serviceScopeFactory = service.GetRequiredService<IServiceScopeFactory>();
                var logger = service.GetRequiredService<ILogger<SynchronizationHubClient>>();

                return new SynchronizationHubClient(hubConnection, synchronizationWebsocketCrudMessageHandler,
                    serviceScopeFactory, logger);
            });
            services.AddHostedService<SignalRClientHostedService>();
        }
    }


    public class InfinityRetryPolicy : IRetryPolicy
    {
        /// <summary>
        /// Never returns null, so SignalR's automatic reconnect never stops. Each attempt waits 5
        /// to 49 whole seconds, because the upper bound of Random.Next is exclusive.
        /// </summary>
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            return TimeSpan.FromSeconds(GetRandom());
        }

        private int GetRandom()
        {
            var r = new Random();
            var val = r.Next(5, 50);
            return val;
        }
    }
}
