/*
 * Entity Framework Core context that exposes one set per domain entity for querying and saving,
 * and builds its model by applying a separate configuration class for each entity. The constructor
 * takes its options from the caller and sets an Npgsql switch before the context is used.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Configurations;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.Infrastructure.Context;

public class TelviDorDbContext : DbContext
{
    /// <summary>
    /// Unless an entity's configuration sets a table name, EF Core names the table after its set
    /// property here, so renaming a property can change the mapped table.
    /// </summary>
    public DbSet<Client> Clients { get; set; }
    public DbSet<ClientStats> ClientStats { get; set; }
    public DbSet<Departure> Departures { get; set; }
    public DbSet<Direction> Directions { get; set; }
    public DbSet<Localization> Localization { get; set; }
    public DbSet<Order> Orders { get; set; }
    public DbSet<PickupArea> PickupAreas { get; set; }
    public DbSet<Price> Prices { get; set; }
    public DbSet<Story> Stories { get; set; }
    public DbSet<TemplateItem> TemplateItems { get; set; }
    public DbSet<User> Users { get; set; }

    public TelviDorDbContext(DbContextOptions<TelviDorDbContext> options)
        : base(options)
    {
        // The switch is process-wide, so it affects every Npgsql connection in the application,
        // not only this context.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Each configuration holds the mapping rules for one entity type.
        modelBuilder.ApplyConfiguration(new ClientConfiguration());
        modelBuilder.ApplyConfiguration(new ClientStatsConfiguration());
        modelBuilder.ApplyConfiguration(new DepartureConfiguration());
        modelBuilder.ApplyConfiguration(new DirectionConfiguration());
        modelBuilder.ApplyConfiguration(new LocalizationConfiguration());
        modelBuilder.ApplyConfiguration(new OrderConfiguration());
        modelBuilder.ApplyConfiguration(new PickupAreaConfiguration());
        modelBuilder.ApplyConfiguration(new PriceConfiguration());
        modelBuilder.ApplyConfiguration(new StoryConfiguration());
        modelBuilder.ApplyConfiguration(new TemplateItemConfiguration());
        modelBuilder.ApplyConfiguration(new UserConfiguration());

        base.OnModelCreating(modelBuilder);
    }
}
