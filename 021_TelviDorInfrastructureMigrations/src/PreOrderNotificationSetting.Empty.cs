using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
public partial class PreOrderNotificationSetting : Migration
{
}
