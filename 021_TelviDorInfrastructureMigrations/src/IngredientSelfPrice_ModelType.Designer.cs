using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20231002154655_IngredientSelfPrice_ModelType")]
public partial class IngredientSelfPrice_ModelType : Migration
{
}
