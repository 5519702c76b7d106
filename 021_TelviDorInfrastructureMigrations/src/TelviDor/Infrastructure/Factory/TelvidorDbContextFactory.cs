using System;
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
            // DateTime columns are "timestamp without time zone", as in the server's database.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

            var builder = new DbContextOptionsBuilder<TelviDorDbContext>();

            // Same setting as the server's ConnectionStrings:con, given as an environment variable.
            builder.UseNpgsql(Environment.GetEnvironmentVariable("ConnectionStrings__con")
                ?? "Host=localhost;Port=5432;Database=telvidor;Username=postgres;Password=postgres");


            return new TelviDorDbContext(builder.Options);
        }
    }



}
