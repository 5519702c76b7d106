/*
 * Adds five nullable string columns to the KioskUISetting table when applied and drops the same
 * five when reverted, so Up and Down must stay mirror images.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20240528102315_RoundedStyleKiosk")]
    public partial class RoundedStyleKiosk : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and no default value is needed; the "text"
            // column type is passed to the database as written.
            migrationBuilder.AddColumn<string>(
                name: "HeaderTitle",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            // The four rounded button colors are plain text, and the column enforces no color
            // format.
            migrationBuilder.AddColumn<string>(
                name: "RoundedMinusButtonBackgroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "RoundedMinusButtonForegroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "RoundedPlusButtonBackgroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "RoundedPlusButtonForegroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping deletes any values stored in these columns, so reverting loses that data;
            // each drop matches one AddColumn in Up.
            migrationBuilder.DropColumn(
                name: "HeaderTitle",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "RoundedMinusButtonBackgroundColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "RoundedMinusButtonForegroundColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "RoundedPlusButtonBackgroundColor",
                table: "KioskUISetting");

            // Any column added to Up needs a matching drop here.
            migrationBuilder.DropColumn(
                name: "RoundedPlusButtonForegroundColor",
                table: "KioskUISetting");
        }
    }
}
