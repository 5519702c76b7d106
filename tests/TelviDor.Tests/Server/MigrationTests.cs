/*
 * Tests run against the shared "server" fixture, whose started server has already migrated and
 * seeded its database. They check four things. The migration hosted service leaves a fresh
 * database with no pending migrations and the seeded admin, and running it again leaves the seeded
 * row counts unchanged. A database holding only the legacy history gets the baseline recorded and
 * the newer migrations applied. Saves in a terminal's scope stamp only added or modified rows. The
 * payment-transaction migration reports failure when its database cannot be reached. RowCounts
 * reads the counts through raw Npgsql, apart from EF, so the comparison does not depend on a
 * context's cache.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Npgsql;
using TelviDor.Domain.Entities;
using Telvidor.Application.Services;
using TelviDor.Infrastructure;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Services;
using TelviDor.Tests.Application;
using TelviDor.WebApi.HostedServices;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The server's own migration and seed on a fresh database.
    [Collection("server")]
    public class MigrationTests(ServerFixture fixture)
    {
        [Fact]
        public async Task Start_MigratesAndSeedsAFreshDatabase_AndASecondRunChangesNothing()
        {
            // The fixture started the server, so its migration and seed have already run by the
            // time this scope's context is read.
            using var scope = fixture.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            Assert.Empty(await db.Database.GetPendingMigrationsAsync());
            // The seeded admin is found by its code, and its permissions are loaded so they can be
            // compared with the full permission list.
            var admin = await db.Workers.Include(t => t.Permissions).AsNoTracking().SingleAsync(t => t.Code == "1234");
            Assert.Equal(("Admin", WorkerType.Admin), (admin.Name, admin.WorkerType));
            // Both sides are sorted, so only the set of permission names matters, not the order
            // the seed inserted them in.
            Assert.Equal(Permissions.All().OrderBy(t => t), admin.Permissions.Select(t => t.Name).OrderBy(t => t));

            // Counts are taken before the second run, so an equal result shows that the seed added
            // no duplicate rows to any seeded table.
            var before = await RowCounts();
            // The registered hosted service is fetched and started directly, which repeats exactly
            // the start-up step the server ran.
            var migration = fixture.Services.GetServices<IHostedService>().OfType<MigrationHostedService>().Single();
            await migration.StartAsync(CancellationToken.None);
            Assert.Equal(before, await RowCounts());
        }

        [Fact]
        public async Task Start_OnADatabaseWithTheLegacyMigrationHistory_RecordsTheBaselineInsteadOfBuildingIt_ThenAppliesTheNewerMigrations()
        {
            await using (var connection = new NpgsqlConnection(fixture.ConnectionString))
            {
                await connection.OpenAsync();
                // A legacy database has the legacy migration history and tables: no RegosDevices (its legacy migration
                // renamed it VCRDevices), TasnifSettings or StopListSettings, but UserCards.
                await using var command = new NpgsqlCommand("delete from \"__EFMigrationsHistory\"; insert into \"__EFMigrationsHistory\" values ('20261028102119_TerminalThemeLocalSettings', '7.0.0'); drop table \"RegosDevices\", \"TasnifSettings\", \"StopListSettings\"", connection);
                // After this command, only the legacy entry is in the history, and the tables the
                // legacy schema lacks are gone, which is the state the hosted service must
                // recognise.
                await command.ExecuteNonQueryAsync();
            }

            var migration = fixture.Services.GetServices<IHostedService>().OfType<MigrationHostedService>().Single();
            await migration.StartAsync(CancellationToken.None);

            using var scope = fixture.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            // The baseline appears as applied, although its tables were not built from it here.
            Assert.Contains("20261214000000_Baseline", await db.Database.GetAppliedMigrationsAsync());
            Assert.Empty(await db.Database.GetPendingMigrationsAsync());
            // The query only succeeds if a newer migration created RegosDevices again, and the new
            // table has no rows.
            Assert.False(await db.RegosDevices.AnyAsync());
        }

        // The tables the seed writes (other tables may change meanwhile: the server's background jobs run on).
        private static readonly string[] SeededTables = { "Accounts", "ApplicationSetting", "HallLayoutGlobalSetting", "KioskProductPackageSetting", "KioskUISetting",
            "KitchenAndDistributionUISetting", "OrderNumberProviders", "OrderTypePercents", "PaymentMethods", "PaymentTransactionCategories", "PaymentTransactionCategoryItems",
            "PreOrderSetting", "PrinterKitchenSetting", "PrinterSettings", "SmsTemplates", "SynchronizationSetting", "TelegramSettings", "TvControlsStyle", "UnitTypes",
            "VCRSettings", "WorkerPercentSettings", "Workers", "WorkerPermissions" };

        // Rows per seeded table of the database.
        private async Task<SortedDictionary<string, long>> RowCounts()
        {
            await using var connection = new NpgsqlConnection(fixture.ConnectionString);
            await connection.OpenAsync();
            var tables = new List<string>();
            // The array parameter lets one query check all the names with "= any", limited to real
            // tables in the public schema.
            await using (var command = new NpgsqlCommand("select table_name from information_schema.tables where table_schema = 'public' and table_type = 'BASE TABLE' and table_name = any(@tables)", connection))
            {
                command.Parameters.AddWithValue("tables", SeededTables);
                await using var reader = await command.ExecuteReaderAsync();
                while (await reader.ReadAsync()) tables.Add(reader.GetString(0));
            }
            // A seeded table that is missing or renamed fails here instead of silently dropping
            // out of the before/after comparison.
            Assert.Equal(SeededTables.Length, tables.Count);
            var counts = new SortedDictionary<string, long>();
            foreach (var table in tables)
            {
                // The name comes from the fixed list as matched by information_schema, and it is
                // quoted to keep its mixed case in PostgreSQL.
                await using var command = new NpgsqlCommand($"select count(*) from \"{table}\"", connection);
                // PostgreSQL's count(*) is a bigint, which Npgsql returns as a long.
                counts[table] = (long)await command.ExecuteScalarAsync();
            }
            return counts;
        }

        // The saves of a terminal's scope stamp that terminal on the rows they add or change, a synchronous save
        // too; a row the context only loaded is left as it was.
        [Fact]
        public async Task TerminalStamp_GoesOnAddedAndChangedRowsOnly_AlsoOnASynchronousSave()
        {
            // The terminal and the first two orders are saved outside any terminal scope, so their
            // stamps start out empty.
            var terminal = await fixture.Services.Add(new Terminal { Title = "T", Token = Guid.NewGuid().ToString(), IsActive = true });
            var changed = await fixture.Services.Add(new Order { OrderType = OrderType.TakeAway, Created = DateTime.Now, OrderNumber = "stamp-1" });
            var loaded = await fixture.Services.Add(new Order { OrderType = OrderType.TakeAway, Created = DateTime.Now, OrderNumber = "stamp-2" });
            var added = new Order { OrderType = OrderType.TakeAway, Created = DateTime.Now, OrderNumber = "stamp-3" };
            using (var scope = fixture.CreateScope())
            {
                // The terminal id is set on the scope's terminal context, and the context resolved
                // next from the same scope stamps its saves with it.
                scope.ServiceProvider.GetRequiredService<ITerminalContext>().SetTerminalId(terminal.Id);
                var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                // Both orders are tracked, but only one of them is modified before the
                // asynchronous save.
                var orders = await db.Orders.Where(t => t.Id == changed.Id || t.Id == loaded.Id).ToListAsync();
                orders.Single(t => t.Id == changed.Id).Comment = "changed";
                await db.SaveChangesAsync();
                db.Add(added);
                // The synchronous save covers the path that SaveChangesAsync does not.
                db.SaveChanges();
            }

            var ids = new[] { changed.Id, loaded.Id, added.Id };
            var stamps = await fixture.Services.Db(db => db.Orders.Where(t => ids.Contains(t.Id)).ToDictionaryAsync(t => t.Id, t => (t.CreatedTerminalId, t.LastUpdatedTerminalId)));
            // The changed order gets only LastUpdatedTerminalId, because it was created outside
            // the scope.
            Assert.Equal(((int?)null, (int?)terminal.Id), stamps[changed.Id]);
            // The order that was only loaded keeps both stamps null.
            Assert.Equal(((int?)null, (int?)null), stamps[loaded.Id]);
            // The added order gets the terminal as both its creator and its last updater.
            Assert.Equal(((int?)terminal.Id, (int?)terminal.Id), stamps[added.Id]);
        }

        // The move of old payments into account transactions, when the database cannot be reached, answers a failure.
        [Fact]
        public async Task PaymentTransactionMigration_WhenTheDatabaseFails_AnswersAFailure()
        {
            using var scope = fixture.CreateScope();
            // Only this scope's context is pointed at a database name with a "missing_" prefix, so
            // opening its connection fails while the shared database stays untouched.
            scope.ServiceProvider.GetRequiredService<TelviDorDbContext>().Database.SetConnectionString(fixture.ConnectionString.Replace("Database=", "Database=missing_"));
            var result = await scope.ServiceProvider.GetRequiredService<IPaymentTransactionMigrationService>().MigrateHistoricalData();
            // The failure comes back as an unsuccessful result rather than an exception escaping
            // the call.
            Assert.False(result.IsSuccess);
        }
    }
}
