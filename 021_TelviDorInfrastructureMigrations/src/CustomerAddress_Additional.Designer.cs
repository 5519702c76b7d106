using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TelviDor.Infrastructure.Context.TelviDorDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20250614101705_CustomerAddress_Additional")]
    public partial class CustomerAddress_Additional : Migration
    {
    }
}
