/*
 * Registers an Entity Framework Core migration for the TelviDor database context; its apply and
 * rollback steps are both empty, so neither changes the schema.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20241026093527_PreOrderComment")]
    public partial class PreOrderComment : Migration
    {
        /// <summary>
        /// Runs when the migration is applied; it makes no builder calls, so it queues no database
        /// operations.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {

        }

        /// <summary>
        /// Runs when the migration is reverted; it is also empty, so rolling back leaves the
        /// database unchanged.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
