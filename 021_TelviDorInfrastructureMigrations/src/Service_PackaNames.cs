/*
 * Entity Framework Core migration for the TelviDor context that adds two nullable text columns,
 * PackageCodeRu and PackageCodeUz, to the Services table in Up and drops them in Down, so
 * reverting restores the earlier table schema.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260415121207_Service_PackaNames")]
    public partial class Service_PackaNames : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing Services rows need no default value and hold null in both new
            // columns.
            migrationBuilder.AddColumn<string>(
                name: "PackageCodeRu",
                table: "Services",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PackageCodeUz",
                table: "Services",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns deletes any values stored in them, so reverting loses that
            // data.
            migrationBuilder.DropColumn(
                name: "PackageCodeRu",
                table: "Services");

            migrationBuilder.DropColumn(
                name: "PackageCodeUz",
                table: "Services");
        }
    }
}
