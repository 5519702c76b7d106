using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;


namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240629095151_ApplicationSetting_NewViewNavigating")]
    public partial class ApplicationSetting_NewViewNavigating : Migration
    {
        /// <summary>
        /// EF Core creates migrations through this parameterless constructor; the Migration
        /// attribute id orders it in the history.
        /// </summary>
        public ApplicationSetting_NewViewNavigating()
        {
        }
    }
}
