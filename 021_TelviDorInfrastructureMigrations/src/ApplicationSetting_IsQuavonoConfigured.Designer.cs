#nullable disable

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240808093721_ApplicationSetting_IsQuavonoConfigured")]
    public partial class ApplicationSetting_IsQuavonoConfigured : Migration
    {
    }
}
