/*
 * Adds two nullable columns to the Incomes table when applied: a cancellation timestamp and a
 * reference to the canceling worker, backed by an index and a foreign key to Workers. Up builds
 * these in dependency order: columns first, then the index, then the constraint. Down undoes them
 * in the reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations {
    /// <inheritdoc />
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(
        typeof(global::TelviDor.Infrastructure.Context.TelviDorDbContext)
    )]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration(
        "20240113070300_Income_Canceled"
    )]
    public partial class Income_Canceled: Microsoft.EntityFrameworkCore.Migrations.Migration {
        /// <inheritdoc />
        protected override void Up(
            global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder
            ) {
            // Nullable, so existing income rows get null and need no default value. The stored
            // timestamp carries no time zone offset.
            migrationBuilder.AddColumn<global::System.DateTime>(
                name: "CanceledAt",
                table: "Incomes",
                type: "timestamp without time zone",
                nullable: true
            );

            // Integer to match the Workers Id column it will reference. Nullable, so existing rows
            // start with no worker.
            migrationBuilder.AddColumn<int>(
                name: "WorkerCanceledId",
                table: "Incomes",
                type: "integer",
                nullable: true
            );

            // Created before the foreign key so joins and constraint checks on this column can use
            // the index.
            migrationBuilder.CreateIndex(
                name: "IX_Incomes_WorkerCanceledId",
                table: "Incomes",
                column: "WorkerCanceledId"
            );

            // Restrict makes deleting a Worker fail while any income still references it in
            // WorkerCanceledId. Rows with null here are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_Incomes_Workers_WorkerCanceledId",
                table: "Incomes",
                column: "WorkerCanceledId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict
            );
        }

        /// <inheritdoc />
        protected override void Down(
            global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder
            ) {
            // The constraint goes first because it depends on the column dropped below.
            migrationBuilder.DropForeignKey(
                name: "FK_Incomes_Workers_WorkerCanceledId",
                table: "Incomes"
            );

            // Removed before its column so the drop order mirrors Up exactly.
            migrationBuilder.DropIndex(
                name: "IX_Incomes_WorkerCanceledId",
                table: "Incomes"
            );

            // Dropping the column discards every stored cancellation time, so rolling back loses
            // that data.
            migrationBuilder.DropColumn(
                name: "CanceledAt",
                table: "Incomes"
            );

            // Dropped last, after the foreign key and index that used it are gone.
            migrationBuilder.DropColumn(
                name: "WorkerCanceledId",
                table: "Incomes"
            );
        }
    }
}
