/*
 * Starts background work on the thread pool without waiting for it. Each piece of work gets a
 * fresh dependency-injection scope, so it does not rely on services from the caller's scope.
 */
using Telvidor.Application.Common;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class FireAndForgetService : IFireAndForgetService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public FireAndForgetService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public void Execute<TService>(Func<TService, Task> syncWork)
        {
            // The task is discarded, so the caller never sees its completion or exceptions. The
            // scope is disposed only after the delegate's task finishes.
            _ = Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<TService>();
                await syncWork(service);
            });
        }

        /// <summary>
        /// Hands over the scope itself so the delegate can resolve several services.
        /// </summary>
        public void Execute(Func<IServiceScope, Task> syncWork)
        {
            _ = Task.Run(async () =>
            {
                using var scope = _serviceScopeFactory.CreateScope();
                await syncWork(scope);
            });
        }
    }
}
