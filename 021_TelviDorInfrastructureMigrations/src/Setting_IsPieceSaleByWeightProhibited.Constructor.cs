/*
 * Gives a partial EF Core migration class an empty parameterless constructor that adds no setup
 * beyond the base Migration constructor.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Setting_IsPieceSaleByWeightProhibited : Migration
    {
        public Setting_IsPieceSaleByWeightProhibited()
        {
        }
    }
}
