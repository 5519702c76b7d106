using TelviDor.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.Infrastructure.Context
{
    /// <summary>
    /// Same tables as TelviDorDbContext, but its saves neither flag NeedSync nor log deletions, so
    /// the synchronization code can clear NeedSync and store received data. Its schema comes from
    /// TelviDorDbContext's migrations.
    /// </summary>
    public class SynchronizationDbContext : DbContextBase
    {
        public SynchronizationDbContext(DbContextOptions<SynchronizationDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The xmin mappings must match TelviDorDbContext: xmin is a system column that is
            // never written.
            modelBuilder.Entity<Order>().Ignore(o => o.Version);
            modelBuilder.Entity<OrderItem>().Property(x => x.Version).IsRowVersion();

            base.OnModelCreating(modelBuilder);
        }
    }
}
