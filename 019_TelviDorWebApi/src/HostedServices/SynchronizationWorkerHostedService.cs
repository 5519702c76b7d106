/*
 * At startup, and only when the application state reports the Worker synchronization type, deletes
 * local worker rows whose ArticulId is zero and then runs remote worker synchronization. Both
 * steps share one DI scope, and the deletions are saved before the synchronization service is
 * resolved and called. For any other synchronization type, startup does nothing here.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Synchronization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.HostedServices
{
    public class SynchronizationWorkerHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IApplicationStateProvider _applicationStateProvider;

        public SynchronizationWorkerHostedService(
            IServiceScopeFactory serviceScopeFactory
            , IApplicationStateProvider applicationStateProvider
            )
        {
            this._serviceScopeFactory = serviceScopeFactory;
            this._applicationStateProvider = applicationStateProvider;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            // The check runs once at startup, so a synchronization type that changes later does
            // not rerun this cleanup.
            if (this._applicationStateProvider.SynchronizationType == Shared.Enumerations.SynchronizationType.Worker)
            {
                using (var scope = this._serviceScopeFactory.CreateScope())
                {
                    using (var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                    {
                        // Only rows with ArticulId equal to 0 are loaded; if none exist,
                        // SaveChangesAsync has nothing to write.
                        var workers = await context.Workers.Where(x => x.ArticulId == 0).ToListAsync();
                        foreach (var worker in workers)
                        {
                            // Each loaded entity is tracked. Setting its state to Deleted makes
                            // SaveChangesAsync remove it, and IsDeleted is set on the same
                            // instance beforehand.
                            worker.IsDeleted = true;
                            context.Entry(worker).State = EntityState.Deleted;
                        }

                        // Saving inside the using block commits the deletions before the context
                        // is disposed and before synchronization begins.
                        await context.SaveChangesAsync();
                    }

                    // Resolved from the same scope after the context block has closed, so remote
                    // synchronization starts only once the local cleanup has been saved.
                    var workerSynchronizationService = scope.ServiceProvider.GetRequiredService<IRemoteWorkerSynchronizationService>();
                    await workerSynchronizationService.SynchronizeRemoteWorkers();
                }
            }
        }
    }
}
