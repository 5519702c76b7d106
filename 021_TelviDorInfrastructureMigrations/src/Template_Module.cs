/*
 * Rolls back an Entity Framework Core migration by dropping three SMS tables and removing a column
 * from Workers, returning the schema to its earlier shape.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Template_Module : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these tables permanently deletes their rows.
            migrationBuilder.DropTable(
                name: "SmsConfig");

            migrationBuilder.DropTable(
                name: "SmsLogs");

            migrationBuilder.DropTable(
                name: "SmsTemplates");

            // Each worker's stored CanSendSms value is lost here.
            migrationBuilder.DropColumn(
                name: "CanSendSms",
                table: "Workers");
        }
    }
}
