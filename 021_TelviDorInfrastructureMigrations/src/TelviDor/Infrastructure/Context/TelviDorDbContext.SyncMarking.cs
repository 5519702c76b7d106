/*
 * Configures the EF Core model for PostgreSQL and hooks SaveChangesAsync so each save records what
 * a sync process must pick up. Before the base save, added or modified INeedSync entities get
 * NeedSync set. Each deleted BaseEntity leaves a RemovedEntity row with its type name and Id,
 * saved in the same call. MakeSynacble switches off only the first step; deletion records are
 * written regardless.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace TelviDor.Infrastructure.Context
{
    public class TelviDorDbContext : DbContextBase
    {
        public bool MakeSynacble { get; set; } = true;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// serviceProvider is optional so the design-time factory can build the context from
        /// options alone.
        /// </summary>
        public TelviDorDbContext(DbContextOptions<TelviDorDbContext> dbContextOptions,
            IServiceProvider serviceProvider = null) : base(dbContextOptions)
        {
            _serviceProvider = serviceProvider;
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AppDevice>(entity =>
            {
                entity.HasIndex(t => t.DeviceType)
                    .IsUnique(true);

                entity.Property(t => t.Count)
                    .IsRequired();

            });

            modelBuilder.Entity<Order>(entity =>
            {
                entity.Ignore(o => o.Version);
                entity.HasIndex(t => t.OnlineOrderId);
            });

            // OrderItem uses Version as a row-version concurrency token, while Order leaves its
            // Version out of the model entirely.
            modelBuilder.Entity<OrderItem>()
                .Property(x => x.Version)
                .IsRowVersion();

            modelBuilder.Entity<IngredientMovementAggregate>().HasNoKey();

            modelBuilder.Entity<ReportIngredientHistoryDetailDto2>().HasNoKey();
            modelBuilder.Entity<ReportPaymentAggregation>().HasNoKey();
            modelBuilder.Entity<ReportDebtAggregation>().HasNoKey();
            modelBuilder.Entity<ReportPersonalOrderAggregation>().HasNoKey();

            // Maps the DateTrunc(string, DateTime) method to PostgreSQL DATE_TRUNC. The result is
            // nullable, neither argument propagates nullability, and no type mapping is forced.
            var dateTruncMethodInfo = typeof(PgSqlDbFunctionsExtensions).GetMethod("DateTrunc", new[] { typeof(string), typeof(DateTime) });
            modelBuilder.HasDbFunction(dateTruncMethodInfo)
                .HasTranslation(
                    args => new SqlFunctionExpression("DATE_TRUNC", args, true, new[] { false, false, }, typeof(DateTime), null));

            base.OnModelCreating(modelBuilder);
        }



        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            if (MakeSynacble)
                foreach (var entry in ChangeTracker.Entries<INeedSync>()
                    .Where(e => e.State == EntityState.Added || e.State == EntityState.Modified))
                    entry.Entity.NeedSync = true;

            // Each RemovedEntity sets NeedSync itself, because the marking loop above has already
            // run and does not see rows added here.
            foreach (var removedEntry in ChangeTracker.Entries<BaseEntity>().Where(e => e.State == EntityState.Deleted))
                Add(new RemovedEntity()
                {
                    Entity = removedEntry.Entity.GetType().Name,
                    NeedSync = true,
                    RemovedAt = DateTime.Now,
                    EntityId = removedEntry.Entity.Id
                });

            return await base.SaveChangesAsync(cancellationToken);
        }
    }
}
