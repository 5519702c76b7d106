/*
 * Renames the Orders column PayedTotal to Total and sets NeedSync to true on every WorkerShifts
 * row; rolling back restores only the column name.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20240415114153_Rename_OrderPayedTotal_ToTotal")]
public partial class Rename_OrderPayedTotal_ToTotal : Migration {
	protected override void Up(MigrationBuilder migrationBuilder) {
		migrationBuilder.RenameColumn(
			name: "PayedTotal",
			table: "Orders",
			newName: "Total");
		// With no WHERE clause every row is flagged; the quoted identifiers must match the table
		// and column names exactly.
		var sql = "Update \"WorkerShifts\" Set \"NeedSync\" =true";
		migrationBuilder.Sql(sql);
	}

	/// <summary>
	/// The NeedSync update is not undone here, so rows stay flagged after rollback.
	/// </summary>
	protected override void Down(MigrationBuilder migrationBuilder) {
		migrationBuilder.RenameColumn(
			name: "Total",
			table: "Orders",
			newName: "PayedTotal");
	}
}
