/*
 * Reverts a schema change by dropping three tables and then removing five columns from
 * WorkerShifts, Workers and VCRSettings, which deletes the data they hold.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Domain.Enums;

#nullable restore

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class PreOrder_Added : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping PreOrderItems and PrePayments before PreOrders means that, if they hold
            // foreign keys to PreOrders, the PreOrders drop is not refused.
            migrationBuilder.DropTable(
                name: "PreOrderItems");

            migrationBuilder.DropTable(
                name: "PrePayments");

            migrationBuilder.DropTable(
                name: "PreOrders");

            // The column removals run only after all three tables are gone, and each column's
            // stored values are deleted with it.
            migrationBuilder.DropColumn(
                name: "Difference",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "ShiftDifferenceType",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "CanOperateWithPreOrder",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "DeliverPackageCode",
                table: "VCRSettings");

            migrationBuilder.DropColumn(
                name: "ServicePackageCode",
                table: "VCRSettings");
        }
    }
}
