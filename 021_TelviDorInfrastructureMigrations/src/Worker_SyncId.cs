/*
 * Adds a nullable uuid SyncId column to the Workers table and puts a unique index on it; Down
 * undoes both steps in reverse order.
 */
#nullable disable
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20261007070950_Worker_SyncId")]
    public partial class Worker_SyncId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so rows already in Workers need no value when it is added.
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "Workers",
                type: "uuid",
                nullable: true);

            // Because the index is unique, writing a second worker with an already used SyncId
            // fails.
            migrationBuilder.CreateIndex(
                name: "IX_Workers_SyncId",
                table: "Workers",
                column: "SyncId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first because it is built on the column that is removed next.
            migrationBuilder.DropIndex(
                name: "IX_Workers_SyncId",
                table: "Workers");

            // Dropping the column discards every stored SyncId value.
            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "Workers");
        }
    }
}
