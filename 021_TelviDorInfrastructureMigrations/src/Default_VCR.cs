/*
 * Schema migration that drops the VATPercentLocal column from VCRSettings and deletes the inactive
 * rows; Down only re-adds the column, so deleted rows stay gone.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250214085121_Default_VCR")]
    public partial class Default_VCR : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, which Down cannot bring back.
            migrationBuilder.DropColumn(
                name: "VATPercentLocal",
                table: "VCRSettings");
            
            // The double-quoted identifiers keep the table and column names' exact case.
            migrationBuilder.Sql(
                @"DELETE FROM ""VCRSettings"" WHERE ""IsActive"" = false;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows are filled with the default of 0.
            migrationBuilder.AddColumn<decimal>(
                name: "VATPercentLocal",
                table: "VCRSettings",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);
        }
    }
}
