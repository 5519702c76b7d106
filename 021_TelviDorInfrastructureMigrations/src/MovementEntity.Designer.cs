using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    public partial class MovementEntity : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable("MovementItems");
            migrationBuilder.DropTable("Movements");

            migrationBuilder.AddColumn<int>("IncomeType", "Incomes", "integer", nullable: false, defaultValue: 0);
            migrationBuilder.AddColumn<bool>("IsDeleted", "Incomes", "boolean", nullable: false, defaultValue: false);
        }
    }
}
