using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class ProductGroupItemRe : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "KioskSuggestionProducts");

            migrationBuilder.DropTable(
                name: "ProductCategoryGroupItems");

            migrationBuilder.DropColumn(
                name: "DescriptionEn",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "DescriptionRu",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "DescriptionUz",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "IsActive",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "SynchronizeWithCurrentProduct",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "TitleEn",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "CartListBoxLineColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "CartNotiifcationIconBackgroundColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "CartNotiifcationIconForegroundColor",
                table: "KioskUISetting");

            migrationBuilder.RenameColumn(
                name: "TitleUz",
                table: "ProductGroupItems",
                newName: "Title");
        }
    }
}
