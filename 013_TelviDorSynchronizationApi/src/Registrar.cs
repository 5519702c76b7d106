using TelviDor.Synchronization.Api.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.Synchronization.Api
{
    public static class Registrar
    {
         /// <summary>
         /// Both services are scoped, so each DI scope gets its own instance.
         /// </summary>
         public static IServiceCollection AddSynchronizationApiLayer(this IServiceCollection services)
         {
             services.AddScoped<ISynchronizationApiClient, SynchronizationApiClient>();
             services.AddScoped<ISynchronizationBaseApiService, SynchronizationBaseApiService>();

             return services;
         }
    }
}
