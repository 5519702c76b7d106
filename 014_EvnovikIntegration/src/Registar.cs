/*
 * Registers the integration layer: two named HttpClient configurations and the scoped API services
 * that use them. The configure callbacks run each time a client of that name is created, so the
 * base address is read from configuration or the registry at that moment, not once at startup.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Evnovik.Integration.EvnovikLoyalty;
using Evnovik.Integration.PlayMobile;
using Evnovik.Integration.Panel;
using Evnovik.Integration.Qrchik;
using Evnovik.Integration.Yumio;
using Evnovik.Integration.Tilla;
using TelviDor.Shared.Services;

namespace Evnovik.Integration
{
    public static class Registar
    {
        public static IServiceCollection AddIntegrationLayer(this IServiceCollection services)
        {
            // The cloud's root: the configured synchronization url without its "api/v1/" part, as
            // the cloud hub is addressed; the services add "api/v1/..." themselves.
            services.AddHttpClient("WebEvnovik", (provider, client) =>
            {
                var url = provider.GetRequiredService<IConfiguration>()["SynchronizationOption:Url"];
                // With no url the BaseAddress stays unset, and the services' relative endpoints
                // then fail at send time and come back as an Unknown result.
                if (!string.IsNullOrWhiteSpace(url))
                    client.BaseAddress = new Uri(url.Replace("/api/v1/", "/"));
            });
            // The panel is the update server kept in the registry.
            services.AddHttpClient("Panel.Evnovik", (provider, client) =>
            {
                var url = provider.GetService<IRegEditValueProvider>()?.GetUpdateServerApi();
                if (!string.IsNullOrWhiteSpace(url))
                    client.BaseAddress = new Uri(url);
            });

            services.AddScoped<IPlayMobileApiService, PlayMobileApiService>();
            services.AddScoped<IPanelEvnovikApiService, PanelEvnovikApiService>();
            services.AddScoped<IYumioApiService, YumioApiService>();
            services.AddScoped<ITillaApiService, TillaApiService>();
            services.AddScoped<IEvnovikLoyaltyApiService, EvnovikLoyaltyApiService>();
            services.AddScoped<IQrchikApiService, QrchikApiService>();
            return services;
        }
    }
}
