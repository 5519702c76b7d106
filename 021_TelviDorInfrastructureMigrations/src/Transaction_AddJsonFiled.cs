/*
 * Adds the nullable text column DataJson to AccountTransactions when applied and drops it when
 * reverted, giving the context's JSON conversion a column to write into.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260331061014_Transaction_AddJsonFiled")]
    public partial class Transaction_AddJsonFiled : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable lets existing rows hold no value, so no default is needed.
            migrationBuilder.AddColumn<string>(
                name: "DataJson",
                table: "AccountTransactions",
                type: "text",
                nullable: true
            );
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting discards any stored JSON.
            migrationBuilder.DropColumn(name: "DataJson", table: "AccountTransactions");
        }
    }
}
