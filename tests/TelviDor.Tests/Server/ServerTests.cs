/*
 * Checks the built server in two ways: that its dependency injection can make every controller,
 * page, hub and middleware of the WebApi assembly, and how its HTTP routes answer while the
 * licence is expired.
 */
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using TelviDor.Shared;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The server's service collection and request pipeline.
    [Collection("server")]
    public class ServerTests(ServerFixture fixture)
    {
        [Fact]
        public void Services_ResolveEveryController_Page_Hub_Middleware_AndHostedService()
        {
            // Only concrete, non-generic classes, since abstract and open generic types cannot be
            // made.
            var types = typeof(ServerStartup).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters).ToList();
            using var scope = fixture.CreateScope();
            // ActivatorUtilities takes constructor arguments from the scope even for unregistered
            // types, so a missing dependency throws here.
            foreach (var type in types.Where(t => typeof(ControllerBase).IsAssignableFrom(t) || typeof(PageModel).IsAssignableFrom(t) || typeof(Hub).IsAssignableFrom(t)))
                Assert.NotNull(ActivatorUtilities.CreateInstance(scope.ServiceProvider, type));
            // IMiddleware types are resolved from the container itself, so each must be
            // registered.
            foreach (var type in types.Where(t => typeof(IMiddleware).IsAssignableFrom(t)))
                Assert.NotNull(scope.ServiceProvider.GetRequiredService(type));
            // Matched by type name only.
            Assert.Contains(scope.ServiceProvider.GetServices<IHostedService>(), t => t.GetType().Name == "MigrationHostedService");
        }

        [Fact]
        public async Task Hello_AndServerState_Answer_WhileTheLicenceIsExpired()
        {
            // These two routes still answer, and the state they report is Expired.
            Assert.Equal("Hello from EvnoVik", await fixture.Client.GetStringAsync("/hello"));
            var state = JsonConvert.DeserializeObject<ServerActivationDto>(await fixture.Client.GetStringAsync("/api/v1/magic/server-state"));
            Assert.Equal(ServerActivationExpired.Expired, state.ServerAcivationExpired);
        }

        [Fact]
        public async Task LicensedRoutes_AreRefused_WhileTheLicenceIsExpired()
        {
            // Login with any code is refused with 400, and the Result body carries the
            // LicenseExpired error code.
            var login = await fixture.Client.PostAsync("/api/v1/worker/login", new StringContent("{\"code\":\"1234\"}", Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.BadRequest, login.StatusCode);
            Assert.Equal(Constants.LicenseExpired, JsonConvert.DeserializeObject<Result>(await login.Content.ReadAsStringAsync()).ErrorCode);

            var workers = await fixture.Client.GetAsync("/api/v1/worker/all");
            // Other routes fail with 500 rather than 400.
            Assert.Equal(HttpStatusCode.InternalServerError, workers.StatusCode);
        }
    }
}
