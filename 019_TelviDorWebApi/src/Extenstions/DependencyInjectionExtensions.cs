/*
 * Service-collection extensions that register Quartz scheduling with its hosted runner, and the
 * relay service with its shared store.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.RelayService;
using TelviDor.WebApi.Stores;
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace TelviDor.WebApi.Extenstions
{
    public static class DependencyInjectionExtensions
    {

        public static IServiceCollection AddAppQuartz(this IServiceCollection service)
        {
            service.AddQuartz();
            service.AddQuartzHostedService(q =>
            {
                // On application shutdown the hosted service waits for running jobs to finish
                // instead of abandoning them.
                q.WaitForJobsToComplete = true;
            });
            // Scoped, so each request or scope gets its own scheduler instance.
            service.AddScoped<IOrderServiceJobScheduler, ServiceJobScheduler>();
            return service;
        }

        public static IServiceCollection AddRelayService(this IServiceCollection service)
        {
            // Scoped relay services all resolve the one singleton store registered next.
            service.AddScoped<IRelayService, RelayService>();
            service.AddSingleton<RelayStore>();
            // The hosted service is the same instance as the singleton, so stopping closes the port it opened.
            service.AddHostedService(provider => provider.GetRequiredService<RelayStore>());
            return service;
        }
    }
}
