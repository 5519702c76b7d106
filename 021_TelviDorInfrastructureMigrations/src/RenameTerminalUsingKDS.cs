/*
 * Renames the Terminals flag column IsUsingKDS to IsKDS, then sets it to false on every existing
 * row.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260318120108_RenameTerminalUsingKDS")]
    public partial class RenameTerminalUsingKDS : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
             // The rename runs first so that the SQL below can refer to the column by its new
             // name.
             migrationBuilder.RenameColumn(
                 name: "IsUsingKDS",
                 table: "Terminals",
                 newName: "IsKDS");
            // The double-quoted identifiers keep the mixed-case table and column names exact.
            string sql = "Update \"Terminals\" SET \"IsKDS\" = false; ";
            
            migrationBuilder.Sql(sql);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
             // Rollback only restores the old name, so the flag values cleared by Up stay false.
             migrationBuilder.RenameColumn(
                 name: "IsKDS",
                 table: "Terminals",
                 newName: "IsUsingKDS");
        }
    }
}
