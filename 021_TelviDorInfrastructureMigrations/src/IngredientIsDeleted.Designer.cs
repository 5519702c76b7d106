#pragma warning disable SA1402, SA1601, SA1649

namespace TelviDor.Infrastructure.Migrations
{
    using TelviDor.Infrastructure.Context;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
    using NpgsqlTypes;

    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240316114422_IngredientIsDeleted")]
    public partial class IngredientIsDeleted : Migration
    {
    }
}
