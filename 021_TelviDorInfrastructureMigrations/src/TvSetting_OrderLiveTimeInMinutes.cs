/*
 * Entity Framework Core migration that adds a required integer OrderLiveTimeInMinutes column to
 * the TvControlsStyle table, and drops it again on rollback.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230904080528_TvSetting_OrderLiveTimeInMinutes")]
    public partial class TvSetting_OrderLiveTimeInMinutes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows already in the table get the default value of 0.
            migrationBuilder.AddColumn<int>(
                name: "OrderLiveTimeInMinutes",
                table: "TvControlsStyle",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes the column and every value stored in it.
            migrationBuilder.DropColumn(
                name: "OrderLiveTimeInMinutes",
                table: "TvControlsStyle");
        }
    }
}
