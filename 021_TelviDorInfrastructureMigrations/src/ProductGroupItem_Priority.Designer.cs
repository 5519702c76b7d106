using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20240617092643_ProductGroupItem_Priority")]
    public partial class ProductGroupItem_Priority : Migration
    {
    }
}
