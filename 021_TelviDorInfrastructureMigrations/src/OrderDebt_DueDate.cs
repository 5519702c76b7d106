/*
 * An Entity Framework Core migration for the TelviDor database context that removes the shift
 * reference from paid order debts, renames the fully-paid flag on order debts and adds an optional
 * due date. Down undoes each step of Up in reverse order.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260507111437_OrderDebt_DueDate")]
    public partial class OrderDebt_DueDate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign key and index both depend on ShiftId, so they go before the column
            // itself.
            migrationBuilder.DropForeignKey(
                name: "FK_PayedOrderDebts_Shifts_ShiftId",
                table: "PayedOrderDebts");

            migrationBuilder.DropIndex(
                name: "IX_PayedOrderDebts_ShiftId",
                table: "PayedOrderDebts");

            // Existing shift values are lost here, and Down cannot bring them back.
            migrationBuilder.DropColumn(
                name: "ShiftId",
                table: "PayedOrderDebts");

            // Renaming keeps each row's flag value, where a drop and add would reset it.
            migrationBuilder.RenameColumn(
                name: "FullyPayed",
                table: "OrderDebts",
                newName: "FullyPaid");

            // Nullable, so existing debts get null and no default is needed.
            migrationBuilder.AddColumn<DateTime>(
                name: "DueDate",
                table: "OrderDebts",
                type: "timestamp without time zone",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "DueDate",
                table: "OrderDebts");

            migrationBuilder.RenameColumn(
                name: "FullyPaid",
                table: "OrderDebts",
                newName: "FullyPayed");

            // Restored as nullable, so every row comes back with null.
            migrationBuilder.AddColumn<int>(
                name: "ShiftId",
                table: "PayedOrderDebts",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_PayedOrderDebts_ShiftId",
                table: "PayedOrderDebts",
                column: "ShiftId");

            // With Restrict, deleting a shift that a payment still references fails.
            migrationBuilder.AddForeignKey(
                name: "FK_PayedOrderDebts_Shifts_ShiftId",
                table: "PayedOrderDebts",
                column: "ShiftId",
                principalTable: "Shifts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
