/*
 * Creates the TasnifSettings table in PostgreSQL with an integer identity key, nullable text Url,
 * Login and Password columns, and a required boolean IgnoreLabelValidation. Down drops the table
 * again.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class TasnifSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IdentityByDefaultColumn lets PostgreSQL generate Id on insert while still accepting
            // an explicit value.
            migrationBuilder.CreateTable(
                name: "TasnifSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Url = table.Column<string>(type: "text", nullable: true),
                    Login = table.Column<string>(type: "text", nullable: true),
                    Password = table.Column<string>(type: "text", nullable: true),
                    IgnoreLabelValidation = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TasnifSettings", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every stored row, so rolling back past this migration
            // loses the saved settings.
            migrationBuilder.DropTable(
                name: "TasnifSettings");
        }
    }
}
