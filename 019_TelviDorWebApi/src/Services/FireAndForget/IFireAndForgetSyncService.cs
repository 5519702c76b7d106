/*
 * Runs work without the caller awaiting it, since every overload returns void.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.FireAndForget
{
    public interface IFireAndForgetSyncService
    {
        void Execute<TService>(Func<TService, Task> synceWork);
        void Execute<TService>(Func<TService, TelviDorDbContext, Task> syncWork);
        /// <summary>
        /// The delegates receive a resolved service, that service together with the database
        /// context, or the whole IServiceScope.
        /// </summary>
        void Execute(Func<IServiceScope, Task> syncWork);
    }
}
