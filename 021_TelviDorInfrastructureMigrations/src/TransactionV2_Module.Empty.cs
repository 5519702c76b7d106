#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class TransactionV2_Module : Migration
    {
    }
}
