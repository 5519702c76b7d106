#nullable disable

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260228063136_LabelUpdateLog_Tabke")]
    public partial class LabelUpdateLog_Tabke : Migration
    {
    }
}
