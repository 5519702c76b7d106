/*
 * Defines an Entity Framework Core migration class with an empty parameterless constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Order_Restored : Migration
    {
        public Order_Restored()
        {
            
        }
    }
}
