/*
 * Registers the WebSocket connections service as a singleton and mounts its middleware on its own
 * branch of the request pipeline under a given path prefix.
 */
using TelviDor.WebApi.Middlewares;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.WebSocket;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TelviDor.WebApi.Extenstions
{
    public static class WebSocketConnectionsServiceExtensions
    {
        public static IServiceCollection AddWebSocketConnections(this IServiceCollection services)
        {
            services.AddSingleton<WebSocketConnectionsService>();
            // The interface registration resolves the concrete singleton, so both registrations
            // share one instance instead of creating two.
            services.AddSingleton<IWebSocketConnectionsService>(serviceProvider => serviceProvider.GetService<WebSocketConnectionsService>());
            return services;
        }

        public static IApplicationBuilder MapWebSocketConnections(this IApplicationBuilder app, PathString pathMatch, WebSocketConnectionsOptions options)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            // Only requests whose path starts with pathMatch enter this branch, and Map moves that
            // prefix from Path into PathBase. Requests in the branch never return to the main
            // pipeline.
            return app.Map(pathMatch, branchedApp =>
            {
                // The options object is passed as a constructor argument to the middleware,
                // alongside the services it gets from dependency injection.
                branchedApp.UseMiddleware<WebSocketConnectionsMiddleware>(options);
            });
        }
    }
}
