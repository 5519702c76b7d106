#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
public partial class Customer_Screen2 : Migration
{
}
