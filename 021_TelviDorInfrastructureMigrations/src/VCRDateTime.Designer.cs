using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class VCRDateTime : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "DateTime",
                table: "OrderVCRSales",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DateTime",
                table: "OrderVCRRefunds",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "DateTime",
                table: "OrderVCRSales");

            migrationBuilder.DropColumn(
                name: "DateTime",
                table: "OrderVCRRefunds");
        }
    }
}
