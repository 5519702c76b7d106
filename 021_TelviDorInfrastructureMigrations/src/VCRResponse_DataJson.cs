/*
 * An EF Core migration adds a nullable text column named DataJson to the OrderVCRSales and
 * OrderVCRRefunds tables, and Down drops both columns to reverse it. The attributes bind it to
 * TelviDorDbContext and give it the identifier EF uses to order migrations.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260327043653_VCRResponse_DataJson")]
    public partial class VCRResponse_DataJson : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable, existing rows are left with null and no default
            // value is needed.
            migrationBuilder.AddColumn<string>(
                name: "DataJson",
                table: "OrderVCRSales",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DataJson",
                table: "OrderVCRRefunds",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any JSON already stored in it.
            migrationBuilder.DropColumn(
                name: "DataJson",
                table: "OrderVCRSales");

            migrationBuilder.DropColumn(
                name: "DataJson",
                table: "OrderVCRRefunds");
        }
    }
}
