/*
 * Starts asynchronous work that callers cannot await, given either one resolved service or a whole
 * dependency-injection scope.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Telvidor.Application.Common
{
    public interface IFireAndForgetService
    {
        void Execute<TService>(Func<TService, Task> synceWork);
        void Execute(Func<IServiceScope, Task> syncWork);
    }
}
