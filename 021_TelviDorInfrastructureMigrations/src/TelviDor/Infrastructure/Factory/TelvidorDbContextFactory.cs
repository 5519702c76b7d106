using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace TelviDor.Infrastructure.Factory
{
    /// <summary>
    /// Used only by the EF Core design-time tools, for migrations and scaffolding, so the runtime
    /// service provider is never passed here.
    /// </summary>
    public class TelvidorDbContextFactory : IDesignTimeDbContextFactory<TelviDorDbContext>
    {
        public TelviDorDbContext CreateDbContext(string[] args)
        {
            var builder = new DbContextOptionsBuilder<TelviDorDbContext>();

            builder.UseNpgsql("Server=127.0.0.1;port=5432;Database=mangal123;Uid=postgres;Pwd=<password>");


            return new TelviDorDbContext(builder.Options);
        }
    }



}
