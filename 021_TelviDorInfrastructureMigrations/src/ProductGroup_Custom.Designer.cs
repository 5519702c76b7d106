using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240724061510_ProductGroup_Custom")]
    public partial class ProductGroup_Custom : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "Title",
                table: "ProductGroups",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ProductGroupId",
                table: "KioskUISetting",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_KioskUISetting_ProductGroupId",
                table: "KioskUISetting",
                column: "ProductGroupId");

            migrationBuilder.AddForeignKey(
                name: "FK_KioskUISetting_ProductGroups_ProductGroupId",
                table: "KioskUISetting",
                column: "ProductGroupId",
                principalTable: "ProductGroups",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
            
            string qrTitle = @"Update ""ProductGroups"" set ""Title"" = 'Qr menu' where ""Type"" = 0";
            string externalTitle = @"Update ""ProductGroups"" set ""Title"" = 'External menu' where ""Type"" = 1";
            string yandexTitle = @"Update ""ProductGroups"" set ""Title"" = 'Yandex' where ""Type"" = 2";
            string kioskTitle = @"Update ""ProductGroups"" set ""Title"" = 'Kiosk' where ""Type"" = 3";
            
            migrationBuilder.Sql(qrTitle);
            migrationBuilder.Sql(externalTitle);
            migrationBuilder.Sql(yandexTitle);
            migrationBuilder.Sql(kioskTitle);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_KioskUISetting_ProductGroups_ProductGroupId",
                table: "KioskUISetting");

            migrationBuilder.DropIndex(
                name: "IX_KioskUISetting_ProductGroupId",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "Title",
                table: "ProductGroups");

            migrationBuilder.DropColumn(
                name: "ProductGroupId",
                table: "KioskUISetting");
        }
    }
}
