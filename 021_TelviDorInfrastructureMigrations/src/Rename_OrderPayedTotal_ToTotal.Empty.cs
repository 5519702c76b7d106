namespace TelviDor.Infrastructure.Migrations
{
    public partial class Rename_OrderPayedTotal_ToTotal : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
