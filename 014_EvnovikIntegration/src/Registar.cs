using Microsoft.Extensions.DependencyInjection;
using Evnovik.Integration.PlayMobile;
using Evnovik.Integration.Panel;
using Evnovik.Integration.Yumio;
using Evnovik.Integration.Tilla;

namespace Evnovik.Integration
{
    public static class Registar
    {
        /// <summary>
        /// Scoped, so each scope gets its own client instance, and headers set on it stay within
        /// that scope.
        /// </summary>
        public static IServiceCollection AddIntegrationLayer(this IServiceCollection services)
        {
            services.AddScoped<IPlayMobileApiService, PlayMobileApiService>();
            services.AddScoped<IPanelEvnovikApiService, PanelEvnovikApiService>();
            services.AddScoped<IYumioApiService, YumioApiService>();
            services.AddScoped<ITillaApiService, TillaApiService>();
            return services;
        }
    }
}
