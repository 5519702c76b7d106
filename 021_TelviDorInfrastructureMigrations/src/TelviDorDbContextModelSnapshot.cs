using Microsoft.EntityFrameworkCore.Infrastructure;

namespace TelviDor.Infrastructure.Migrations
{
    internal partial class TelviDorDbContextModelSnapshot : ModelSnapshot
    {
    }
}
