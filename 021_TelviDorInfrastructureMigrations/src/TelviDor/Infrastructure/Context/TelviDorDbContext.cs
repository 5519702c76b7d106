/*
 * Maps accounts, characters and account transactions into an Entity Framework Core model under the
 * TelviDor schema. The context does not store the account's current character. It keeps
 * transaction data as JSON text.
 */
using TelviDor.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace TelviDor.Infrastructure.Context
{
    public class TelviDorDbContext : DbContext
    {
        public TelviDorDbContext(DbContextOptions<TelviDorDbContext> opt) : base(opt)
        {
        }

        public DbSet<Account> Accounts { get; set; }
        public DbSet<Character> Characters { get; set; }
        public DbSet<AccountTransaction> AccountTransaction { get; set; }
        public DbSet<AccountTransactionQueue> AccountTransactionQueue { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Every table in this context lives in the TelviDor schema unless mapped elsewhere.
            modelBuilder.HasDefaultSchema("TelviDor");

            // CurrentCharacter gets no column, so the context never saves or loads its value.
            modelBuilder
                .Entity<Account>()
                .Ignore(a => a.CurrentCharacter);

            // Data is typed as object, so a read deserializes to a JsonElement rather than the
            // original type, and a write emits compact JSON such as {"a":1}.
            modelBuilder
                .Entity<AccountTransaction>()
                .Property(t => t.Data)
                .HasColumnName("DataJson")
                .HasConversion(
                    obj => JsonSerializer.Serialize(obj, new JsonSerializerOptions { WriteIndented = false }),
                    str => JsonSerializer.Deserialize<object>(str, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                );

            base.OnModelCreating(modelBuilder);
        }
    }
}
