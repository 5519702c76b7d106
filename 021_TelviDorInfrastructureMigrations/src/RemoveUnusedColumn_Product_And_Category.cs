#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class RemoveUnusedColumn_Product_And_Category : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        public RemoveUnusedColumn_Product_And_Category()
        {
        }
    }
}
