/*
 * Declares an Entity Framework Core migration class with an empty public constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Subcategory_Module : Migration
    {
        /// <summary>
        /// Constructor does no setup.
        /// </summary>
        public Subcategory_Module()
        {
        }
    }
}
