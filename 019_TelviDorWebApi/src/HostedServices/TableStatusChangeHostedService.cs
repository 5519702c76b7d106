/*
 * At startup, clears the busy flag on every stored table state, so no table stays marked busy from
 * an earlier run. Rows are loaded untracked and then attached with only IsTableBussy marked as
 * modified, so each row is updated in that single column.
 */
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.HostedServices
{
    public class TableStatusChangeHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public TableStatusChangeHostedService(IServiceScopeFactory serviceScopeFactory)
        {
            this._serviceScopeFactory = serviceScopeFactory;
        }



        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            using (var scope = this._serviceScopeFactory.CreateScope())
            {
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    // AsNoTracking returns detached entities, and the Entry call below attaches
                    // each one.
                    var tableStates = await db.TableStates.AsNoTracking().ToListAsync();
                    foreach (var tableState in tableStates)
                    {
                        tableState.IsTableBussy = false;

                        // Marking just this property modified puts the entity in the Modified
                        // state, and the UPDATE writes only this column rather than the whole row.
                        db.Entry(tableState).Property(x => x.IsTableBussy).IsModified = true;
                    }

                    // With no table states, the loop is skipped and this save writes nothing.
                    await db.SaveChangesAsync();
                }
            }
        }
    }
}
