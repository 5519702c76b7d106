/*
 * Adds a nullable StartedCookingAt timestamp column to the WorkerPersonalOrderItems table when
 * applied, and removes it again on rollback, so Down exactly reverses Up.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240422072556_WorkerPersonal_StartCookingAt")]
    public partial class WorkerPersonal_StartCookingAt : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable lets existing rows stay valid with no value; the column stores no
            // time zone offset.
            migrationBuilder.AddColumn<DateTime>(
                name: "StartedCookingAt",
                table: "WorkerPersonalOrderItems",
                type: "timestamp without time zone",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any cooking start times already stored.
            migrationBuilder.DropColumn(
                name: "StartedCookingAt",
                table: "WorkerPersonalOrderItems");
        }
    }
}
