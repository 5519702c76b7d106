/*
 * An Entity Framework Core migration that adds a required boolean NeedSync column to the Terminals
 * table in Up and removes it in Down.
 */
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20260227122027_Terminal_NeedSync")]
    public partial class Terminal_NeedSync : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Because the column is non-nullable, every existing terminal row gets the default true.
        migrationBuilder.AddColumn<bool>(
            name: "NeedSync",
            table: "Terminals",
            type: "boolean",
            nullable: false,
            defaultValue: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the column discards its stored values, so re-running Up resets every row to
        // true.
        migrationBuilder.DropColumn(
            name: "NeedSync",
            table: "Terminals");
    }
}

}
