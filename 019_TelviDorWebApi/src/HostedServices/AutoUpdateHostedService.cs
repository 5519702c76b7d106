/*
 * Runs one update check when the host starts. It reads the current build version from
 * regEditProvider and asks the update service for a critical patch. When a patch exists and
 * BuildVersion.IsVersionValid rejects it against the current version, it starts an external
 * updater executable with the argument -u. There is no loop, so a patch published later is only
 * seen after a restart. Any failure while locating or starting the updater is logged and not
 * rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class AutoUpdateHostedService : Microsoft.Extensions.Hosting.BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        /// <summary>
        /// Removed from the assembly location to leave its folder, e.g. C:\app\TelviDor.WebApi.dll
        /// becomes C:\app\, and the updater path is built under that folder.
        /// </summary>
        private string name = "TelviDor.WebApi.dll";

        public AutoUpdateHostedService(IServiceScopeFactory scopeFactory)
        {
            _scopeFactory = scopeFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // A scope is created so the scoped logger, update service and value provider are
            // resolved for this single run and disposed with it.
            using (var scope = _scopeFactory.CreateScope())
            {
                var logger = scope.ServiceProvider.GetRequiredService<ILogger<AutoUpdateHostedService>>();
                var telvidorService = scope.ServiceProvider.GetRequiredService<ITelvidorUpdateService>();
                var regEditProvider = scope.ServiceProvider.GetRequiredService<IRegEditValueProvider>();
                var currentPatch = regEditProvider.GetServerBuildVersion();
                var res = await telvidorService.GetCriticalPatch();
                if (!res.HasPatch)
                {
                    return;
                }
                var isVersionValid = BuildVersion.IsVersionValid(res.Patch.PatchVersion,currentPatch);
                if(isVersionValid)
                {
                    return;
                }
                logger.LogInformation("start to update webserver to {0} current version is {1}", res.Patch.PatchVersion,
                    currentPatch);
                try
                {
                    var path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    path = path.Replace(name, "");
                    var updater = Path.Combine(path, "updater", "Telvidor.Web.Updater.exe");
                    ProcessStartInfo info = new ProcessStartInfo(updater);
                    info.Arguments = "-u";
                    var process = new Process();
                    process.StartInfo = info;
                    // The updater process is started and not awaited; ExecuteAsync returns at once
                    // and the background service finishes.
                    process.Start();
                    return;
                }
                catch(Exception e)
                {
                    logger.LogError("error while update server {0}", e.ToString());
                    return;
                }
            }
        }
    }
}
