/*
 * Brings the database schema up to date at startup, then seeds data and repairs data that older
 * databases lack. StartAsync works in one scope with one context. It first records the baseline
 * migration as applied on databases that already carry the legacy history, then logs and applies
 * pending migrations and runs the seeding. In cloud synchronization it gives products and
 * categories without a sync id a new one, and finally it builds worker permissions if none exist.
 * Any exception is logged as critical and rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class MigrationHostedService : CustomHostedService
    {
        private const string LastLegacyMigration = "20261028102119_TerminalThemeLocalSettings";
        private const string BaselineMigration = "20261214000000_Baseline";

        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<MigrationHostedService> _logger;

        public MigrationHostedService(IServiceScopeFactory serviceScopeFactory,ILogger<MigrationHostedService> logger)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
        }
        
        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                using (var scope =  _serviceScopeFactory.CreateScope())
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    var stateProvider = scope.ServiceProvider.GetRequiredService<IApplicationStateProvider>();
                    var regedit = scope.ServiceProvider.GetRequiredService<IRegEditValueProvider>();


                    // A database that holds the history of the legacy migrations has the schema that the
                    // baseline creates: it is recorded as applied instead of being built again.
                    var appliedMigrations = await db.Database.GetAppliedMigrationsAsync();
                    // After one insert the second condition is false, so this runs once per
                    // database; a fresh database without the legacy migration gets the baseline
                    // built by MigrateAsync as usual.
                    if (appliedMigrations.Contains(LastLegacyMigration) && !appliedMigrations.Contains(BaselineMigration))
                    {
                        // ProductVersion is the EF Core assembly version cut to three components
                        // by ToString(3), and both values go in as parameters rather than being
                        // joined into the SQL text.
                        await db.Database.ExecuteSqlRawAsync(
                            "INSERT INTO \"__EFMigrationsHistory\" (\"MigrationId\", \"ProductVersion\") VALUES ({0}, {1})",
                            BaselineMigration, typeof(DbContext).Assembly.GetName().Version.ToString(3));
                    }

                    // Read after the baseline insert, so on a legacy database the baseline no
                    // longer shows as pending; the list is used only for logging.
                    var pendingMigrations = await db.Database.GetPendingMigrationsAsync();
                    if (pendingMigrations.Any())
                    {
                        _logger.LogInformation("Have {Count} migration(s)", pendingMigrations.Count());
                        foreach (var migration in pendingMigrations)
                        {
                            _logger.LogInformation(migration);
                        }
                    }

                    // Needs no guard on an empty list, since it applies only migrations missing
                    // from the history table.
                    await db.Database.MigrateAsync();

                    // Seeding runs after migration so the tables it writes already exist.
                    var seed = new SeedData(db, regedit);
                    await seed.Seed();

                    // Only cloud synchronization needs sync ids on products and categories.
                    if (stateProvider.SynchronizationType == SynchronizationType.CLOUD)
                    {
                        await HandleProductAndCategorySyncId(db);
                    }
                    
                    // Runs on every start but returns early once any permission row exists.
                    await MigrateWorkerPermissions(db);
                }
            }
            catch (Exception e)
            {
                // Rethrowing lets the failure escape StartAsync, so the host does not start on a
                // half-migrated or unseeded database.
                _logger.LogCritical("error while seed data {0}\n{1}", e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Gives every product and category with no SyncId a new random Guid and sets NeedSync,
        /// then saves both sets with one SaveChangesAsync call. Rows that already have a SyncId are
        /// untouched, so repeated runs change nothing.
        /// </summary>
        private async Task HandleProductAndCategorySyncId(TelviDorDbContext dbContext)
        {
            var products = await dbContext.Products
                .Where(t=>!t.SyncId.HasValue)
                .ToListAsync();
            
            var categories = await dbContext.ProductCategories
                .Where(t=>!t.SyncId.HasValue)
                .ToListAsync();

            foreach (var product in products)
            {
                product.SyncId = Guid.NewGuid();
                product.NeedSync = true;
            }

            foreach (var category in categories)
            {
                category.SyncId = Guid.NewGuid();
                category.NeedSync = true;
            }

            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Fills an empty WorkerPermissions table from the workers: each pair in Permissions.Mapper
        /// is a predicate over a worker plus a permission name, and every predicate that returns
        /// true adds one row, so a worker matching two predicates gets two rows. If any permission
        /// row exists the whole step is skipped.
        /// </summary>
        private async Task MigrateWorkerPermissions(TelviDorDbContext dbContext)
        {
            var hasWorkersPermissions = await dbContext.WorkerPermissions.AnyAsync();

            if (hasWorkersPermissions)
                return;

            var workers = await dbContext.Workers.ToListAsync();

            foreach (var worker in workers)
            {
                foreach (var (mapper,permissionName) in Permissions.Mapper)
                {
                    var hasPermission = mapper(worker);
                    if (hasPermission)
                    {
                        dbContext.WorkerPermissions.Add(new WorkerPermission()
                        {
                            WorkerId = worker.Id,
                            Name = permissionName
                        });
                    }
                }
            }

            // All new rows are saved in one call, so a failure here leaves the table empty and the
            // step runs again on the next start.
            await dbContext.SaveChangesAsync();
        }
    }
}
