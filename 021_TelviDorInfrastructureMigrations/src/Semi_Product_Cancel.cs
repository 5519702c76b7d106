/*
 * Renames the IsDeleted column of SemiProductCreations to IsCanceled when applied and reverses it
 * on rollback; a rename keeps existing values, unlike dropping and adding a column.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230708093252_Semi_Product_Cancel")]
    public partial class Semi_Product_Cancel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Down reverses this exact rename, so the table and both column names must match
            // there.
            migrationBuilder.RenameColumn(
name: "IsDeleted",
     table: "SemiProductCreations",
    newName: "IsCanceled");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Restores the earlier column name on rollback.
            migrationBuilder.RenameColumn(
                name: "IsCanceled",
                table: "SemiProductCreations",
                newName: "IsDeleted");
        }
    }
}
