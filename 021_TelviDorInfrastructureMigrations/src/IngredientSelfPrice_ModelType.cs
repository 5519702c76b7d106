/*
 * Adds two required integer columns, ModelId and ModelType, to IngredientSelfPrices when applied
 * and drops them on rollback, run against TelviDorDbContext's database.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231002154655_IngredientSelfPrice_ModelType")]
    public partial class IngredientSelfPrice_ModelType : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows are filled with the default 0.
            migrationBuilder.AddColumn<int>(
                name: "ModelId",
                table: "IngredientSelfPrices",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Old rows likewise read ModelType 0 until updated.
            migrationBuilder.AddColumn<int>(
                name: "ModelType",
                table: "IngredientSelfPrices",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards stored values, and reapplying restores only zeros.
            migrationBuilder.DropColumn(
                name: "ModelId",
                table: "IngredientSelfPrices");

            migrationBuilder.DropColumn(
                name: "ModelType",
                table: "IngredientSelfPrices");
        }
    }
}
