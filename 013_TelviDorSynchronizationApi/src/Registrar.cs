/*
 * Registers the synchronization layer with dependency injection: two HttpClient setups that read
 * the same configuration key, then scoped mappings from each service interface to its
 * implementation. Services that take SynchronizationHttpClient get the typed client. Those that
 * ask IHttpClientFactory for "WebEvnovik" get the named one. It must run before the service
 * provider is built.
 */
using System;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.Synchronization.Api
{
    public static class Registrar
    {
         /// <summary>
         /// The services are scoped, so each DI scope gets its own instance.
         /// The synchronization address comes from "SynchronizationOption:Url" (shaped like
         /// "https://host/api/v1/"): the typed SynchronizationHttpClient uses it as given, the named
         /// client "WebEvnovik" gets the host root, because its paths start with "api/v1/" or
         /// "api/v2/".
         /// </summary>
         public static IServiceCollection AddSynchronizationApiLayer(this IServiceCollection services)
         {
             services.AddHttpClient<SynchronizationHttpClient>((provider, client) =>
             {
                 var url = provider.GetRequiredService<IConfiguration>()["SynchronizationOption:Url"];
                 // The delegate runs each time a client is created, not at registration. A missing
                 // or malformed setting therefore surfaces then, as an exception from the Uri
                 // constructor.
                 client.BaseAddress = new Uri(url);
             });
             services.AddHttpClient("WebEvnovik", (provider, client) =>
             {
                 var url = provider.GetRequiredService<IConfiguration>()["SynchronizationOption:Url"];
                 client.BaseAddress = new Uri(url.Replace("/api/v1/", "/"));
             });

             // This method binds SynchronizationApiClient only to ISynchronizationApiClient, not
             // to the other interfaces it implements.
             services.AddScoped<ISynchronizationApiClient, SynchronizationApiClient>();
             services.AddScoped<ISynchronizationBaseApiService, SynchronizationBaseApiService>();

             services.AddScoped<ICompanyApiService, CompanyApiService>();
             services.AddScoped<IMovementApiService, MovementApiService>();
             services.AddScoped<IRemoteIncomeApiService, RemoteIncomeApiService>();
             services.AddScoped<IRemoteShiftApiService, RemoteShiftApiService>();
             // Qualified because an interface of the same name also exists in the Contracts
             // namespace, and both namespaces are imported. SynchronizationApiClient implements
             // that other one.
             services.AddScoped<Contracts.Interfaces.ISynchronizationCategoryApiService, SynchronizationCategoryApiService>();
             services.AddScoped<ISynchronizationCommonApiSevice, SynchronizationCommonApiSevice>();
             services.AddScoped<ISynchronizationOrderApiService, SynchronizationOrderApiService>();
             services.AddScoped<ISynchronizationWarehouseIncomeApiService, SynchronizationWarehouseIncomeApiService>();
             services.AddScoped<ISynchronizationWarehouseItemApiService, SynchronizationWarehouseItemApiService>();
             services.AddScoped<ISynchronizationWorkerApiService, SynchronizationWorkerApiService>();
             services.AddScoped<IUserCardApiService, UserCardApiService>();

             return services;
         }
    }
}
