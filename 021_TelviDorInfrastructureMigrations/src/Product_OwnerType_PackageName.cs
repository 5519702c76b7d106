#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Product_OwnerType_PackageName : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
