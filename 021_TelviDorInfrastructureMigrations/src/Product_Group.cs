/*
 * Declares a partial Entity Framework Core migration class whose body here holds only an empty
 * public constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Product_Group : Migration
    {
        public Product_Group()
        {
        }
    }
}
