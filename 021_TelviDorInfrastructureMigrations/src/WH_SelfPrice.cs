/*
 * Adds a non-nullable SelfPrice decimal column to the SemiProductCreations,
 * SemiProductCreationItems and OrderOutComeItems tables, and Down removes the same three columns.
 * The three columns share one definition, so each table stores the value in the same format.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.Text.Json;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20241210120917_WH_SelfPrice")]
    public partial class WH_SelfPrice : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            // The default of 0 gives rows that already exist a value, so adding a NOT NULL column
            // to a table with data can succeed. Precision 18 with scale 2 allows 16 digits before
            // the point and two after, so 1234.567 is stored rounded to two places.
            migrationBuilder.AddColumn<decimal>(
                 name: "SelfPrice",
                 table: "SemiProductCreations",
                 type: "numeric(18,2)",
                 nullable: false,
                 precision: 18,
                 scale: 2,
                 defaultValue: 0m);


            // The item rows get the same numeric(18,2) column with a zero default, so existing
            // items start at 0.
            migrationBuilder.AddColumn<decimal>(
                 name: "SelfPrice",
                 table: "SemiProductCreationItems",
                 type: "numeric(18,2)",
                 nullable: false,
                 precision: 18,
                 scale: 2,
                 defaultValue: 0m);

            // Existing OrderOutComeItems rows also start at 0 until something writes a real self
            // price.
            migrationBuilder.AddColumn<decimal>(
                 name: "SelfPrice",
                 table: "OrderOutComeItems",
                 type: "numeric(18,2)",
                 nullable: false,
                 precision: 18,
                 scale: 2,
                 defaultValue: 0m);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column deletes every value stored in it, so rolling back loses that
            // data and running Up again restores only zeros.
            migrationBuilder.DropColumn(
                name: "SelfPrice",
                table: "SemiProductCreations");

            // The items column is dropped separately. Its values are lost the same way.
            migrationBuilder.DropColumn(
                name: "SelfPrice",
                table: "SemiProductCreationItems");

            // This removes the last of the three columns Up added, leaving the schema as it was
            // before this migration.
            migrationBuilder.DropColumn(
                name: "SelfPrice",
                table: "OrderOutComeItems");
        }
    }
}
