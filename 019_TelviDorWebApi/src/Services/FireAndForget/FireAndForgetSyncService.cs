/*
 * Starts background work with Task.Run and returns at once without awaiting it. Each run gets its
 * own new DI scope, so scoped services are resolved apart from the caller's scope and live until
 * the work ends. The overloads differ only in what they give the delegate: a resolved TService, a
 * TService plus the database context, or the raw scope. The started Task is discarded, so the
 * caller never observes the work's completion or exceptions.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.FireAndForget
{
    public class FireAndForgetSyncService : IFireAndForgetSyncService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public FireAndForgetSyncService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public void Execute<TService>(Func<TService, Task> syncWork)
        {
            Task.Run(async () =>
            {
                // The scope is created inside the task, so it is disposed only after the awaited
                // work finishes.
                using var scope = _serviceScopeFactory.CreateScope();
                var syncService = scope.ServiceProvider.GetRequiredService<TService>();
                await syncWork(syncService);
            });
        }

        public void Execute<TService>(Func<TService, TelviDorDbContext, Task> syncWork)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var syncService = scope.ServiceProvider.GetRequiredService<TService>();
                // The context comes from the same scope as the service.
                using var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                await syncWork(syncService, context);
            });
        }

        public void Execute(Func<IServiceScope, Task> syncWork)
        {
            Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                await syncWork(scope);
            });
        }
    }
}
