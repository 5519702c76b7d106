/*
 * Resets every stored terminal at start-up by clearing its connection id and marking it inactive,
 * then saves once. With no terminals the save has nothing to write.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Common.Options;
using Telvidor.Application.Contract.Models;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.SignalR.Client;
using TelviDor.WebApi.Hubs;
using Microsoft.Extensions.Options;
using Telvidor.Application.Contract.Services;

namespace TelviDor.WebApi.HostedServices
{
    public class TerminalStatusHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public TerminalStatusHostedService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    // The terminals are tracked by this context, so setting the two properties is
                    // enough for SaveChangesAsync to write them. Rows that are already null and
                    // inactive produce no update.
                    var terminals = await db.Terminals.ToListAsync();
                    foreach (var terminal in terminals)
                    {
                        terminal.ConnectionId = null;
                        terminal.IsActive = false;
                    }
                    await db.SaveChangesAsync();
                }
            }
        }
    }
}
