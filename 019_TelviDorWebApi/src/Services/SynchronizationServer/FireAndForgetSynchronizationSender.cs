/*
 * Starts the full send of stored synchronization data on a thread-pool task and returns to the
 * caller without waiting for it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    public class FireAndForgetSynchronizationSender : IFireAndForgetSynchronizationSender
    {
        private readonly ILogger<FireAndForgetSynchronizationSender> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public FireAndForgetSynchronizationSender(ILogger<FireAndForgetSynchronizationSender> logger, IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
        }

        /// <summary>
        /// A fresh DI scope is created inside the task because scoped services from the caller may
        /// be disposed before the task finishes. The scope is disposed when the send ends. Errors
        /// are caught and logged here, since nothing awaits the task to observe them.
        /// </summary>
        public void Execute() => Task.Run(async () =>
                {
                    try
                    {
                        using (var scope = _serviceScopeFactory.CreateScope())
                        {
                            var synchronizationSender = scope.ServiceProvider.GetRequiredService<ISynchronizationSender>();
                            await synchronizationSender.SendAllStoredData();
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogInformation(e.ToString());
                    }
                });
    }
}
