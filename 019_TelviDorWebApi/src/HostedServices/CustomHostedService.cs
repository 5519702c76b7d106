/*
 * Base for hosted services: subclasses must implement startup, while stopping by default does
 * nothing and returns an already completed task.
 */
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.HostedServices
{
    public abstract class CustomHostedService : IHostedService
    {
        public abstract Task StartAsync(CancellationToken cancellationToken);
        public virtual Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
