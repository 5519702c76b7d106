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
    [Migration("20250624063216_OrderItem_Comment")]
    public partial class OrderItem_Comment : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "Comment", // имя колонки в БД 
                table: "RemovedOrderItems", // имя таблицы в БД
                type: "text", // PostgreSQL тип данных
                nullable: true); // допуск NULL значений

            migrationBuilder.AddColumn<string>(
                name: "Comment",
                table: "OrderItems",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Comment",
                table: "RemovedOrderItems");

            migrationBuilder.DropColumn(
                name: "Comment",
                table: "OrderItems");
        }
    }
}
