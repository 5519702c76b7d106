using TelviDor.Domain.Enums;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20220301095655_Inital")]
    public partial class Inital : Migration
    
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable("IncomeItems");

            migrationBuilder.DropTable("OrderItems");

            migrationBuilder.DropTable("OrderNumberProviders");

            migrationBuilder.DropTable("OrderOutComeItems");

            migrationBuilder.DropTable("PrinterSettings");

            migrationBuilder.DropTable("ProductPhotos");

            migrationBuilder.DropTable("RecipeItems");

            migrationBuilder.DropTable("RemovedOrderItems");

            migrationBuilder.DropTable("TableStates");

            migrationBuilder.DropTable("Waiters");

            migrationBuilder.DropTable("Warehouses");

            migrationBuilder.DropTable("Incomes");

            migrationBuilder.DropTable("OrderOutComes");

            migrationBuilder.DropTable("Recipes");

            migrationBuilder.DropTable("Orders");

            migrationBuilder.DropTable("Products");

            migrationBuilder.DropTable("CustomerAddresses");

            migrationBuilder.DropTable("Delivers");

            migrationBuilder.DropTable("Shifts");

            migrationBuilder.DropTable("Tables");

            migrationBuilder.DropTable("PrinterPlaces");

            migrationBuilder.DropTable("ProductCategories");

            migrationBuilder.DropTable("Customers");

            migrationBuilder.DropTable("Workers");

            migrationBuilder.DropTable("Halls");
        }
    }
}
