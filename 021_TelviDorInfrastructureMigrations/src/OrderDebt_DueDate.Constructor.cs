/*
 * Supplies an empty public constructor for part of an Entity Framework Core migration class.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class OrderDebt_DueDate : Migration
    {
        /// <summary>
        /// Only the implicit base Migration constructor runs here.
        /// </summary>
        public OrderDebt_DueDate()
        {
        }
    }
}
