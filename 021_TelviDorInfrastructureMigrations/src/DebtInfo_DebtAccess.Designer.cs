#pragma warning disable 1591

namespace TelviDor.Infrastructure.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::TelviDor.Infrastructure.Context.TelviDorDbContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20231216081107_DebtInfo_DebtAccess")]
    public partial class DebtInfo_DebtAccess : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
#pragma warning restore 1591
