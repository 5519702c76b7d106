using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDor.Infrastructure.Context.TelviDorDbContext))]
    [Migration("20240110163912_UnitType_ArticulId")]
    public partial class UnitType_ArticulId : Migration
    {
    }
}
