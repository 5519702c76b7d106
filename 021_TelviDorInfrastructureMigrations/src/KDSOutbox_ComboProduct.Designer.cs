#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TelviDor.Infrastructure.Context.TelviDorDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20260529061849_KDSOutbox_ComboProduct")]
    public partial class KDSOutbox_ComboProduct : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
