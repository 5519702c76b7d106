/*
 * Defines a migration step whose upgrade and downgrade both queue no database operations, so
 * applying or reverting it leaves the schema unchanged.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    public partial class HallLayoutElementStyleSeats : Migration
    {
        /// <summary>
        /// With an empty body, the builder receives no operations when this migration is applied.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// Also empty, so rolling back has nothing to undo.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
