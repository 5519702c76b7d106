using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(Context.TelviDorDbContext))]
[Migration("20250813062957_Quavono_ShortUrl")]
public partial class Quavono_ShortUrl : Migration
{
}
