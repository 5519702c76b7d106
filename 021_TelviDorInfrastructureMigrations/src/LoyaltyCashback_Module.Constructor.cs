/*
 * Gives this partial EF Core migration class an explicit, empty public parameterless constructor
 * that performs no setup.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using NpgsqlTypes;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class LoyaltyCashback_Module : Migration
    {
        public LoyaltyCashback_Module()
        {
        }
    }
}
