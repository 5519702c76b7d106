/*
 * An Entity Framework Core migration for PostgreSQL that adds two linked tables: StopListOptions,
 * whose rows each point at a row in the existing StopLists table, and TasnifServiceDtoPrice, whose
 * rows each point at a StopListOptions row. Up creates the parent table before the child so the
 * child's foreign key has a target, then indexes both foreign key columns. Down undoes this in
 * reverse, dropping the child table before the parent. The two methods must stay mirror images, or
 * rolling back after applying would leave tables or constraints behind.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260905100042_TasnifAndStopListOption_Table")]
    public partial class TasnifAndStopListOption_Table : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This table has to be created before TasnifServiceDtoPrice, because that table's
            // foreign key refers to it. Id is an identity-by-default column, so PostgreSQL
            // generates the value unless an insert supplies one explicitly. Every column marked
            // nullable false has no default set here, so each insert must provide it; only
            // UpdateAt among the two bigint time columns may be left null.
            migrationBuilder.CreateTable(
                name: "StopListOptions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StopListId = table.Column<long>(type: "bigint", nullable: false),
                    DefaultImage = table.Column<string>(type: "text", nullable: true),
                    RowCissLook = table.Column<int>(type: "integer", nullable: false),
                    RowCiss = table.Column<string>(type: "text", nullable: true),
                    DocumentId = table.Column<long>(type: "bigint", nullable: true),
                    InvoiceSupplierId = table.Column<long>(type: "bigint", nullable: true),
                    BranchAddress = table.Column<string>(type: "text", nullable: true),
                    SalesInvoiceId = table.Column<long>(type: "bigint", nullable: true),
                    BirjaCode = table.Column<string>(type: "text", nullable: true),
                    RowCissCode = table.Column<string>(type: "text", nullable: false),
                    BranchId = table.Column<string>(type: "text", nullable: false),
                    LabelCode = table.Column<string>(type: "text", nullable: false),
                    BirjaId = table.Column<long>(type: "bigint", nullable: true),
                    DocumentNumber = table.Column<string>(type: "text", nullable: true),
                    ManufacturerCode = table.Column<string>(type: "text", nullable: false),
                    DocTypeCode = table.Column<string>(type: "text", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: false),
                    UserCode = table.Column<string>(type: "text", nullable: false),
                    CreateForCode = table.Column<string>(type: "text", nullable: true),
                    CreateForId = table.Column<long>(type: "bigint", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreateAt = table.Column<long>(type: "bigint", nullable: false),
                    UpdateAt = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    // Id alone is the primary key, so duplicate Id values are rejected even when
                    // every other column differs.
                    table.PrimaryKey("PK_StopListOptions", x => x.Id);
                    // Restrict makes deleting a StopLists row fail while any option still
                    // references it, instead of cascading. The StopLists table and its Id column
                    // must already exist when this migration runs, or creating the constraint
                    // fails.
                    table.ForeignKey(
                        name: "FK_StopListOptions_StopLists_StopListId",
                        column: x => x.StopListId,
                        principalTable: "StopLists",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each price row belongs to exactly one option through the non-null StopListOptionId.
            // VndPrice is stored as nullable text, while the other three prices are non-null
            // double precision. Every integer percentage column is NOT NULL with no database
            // default, so an insert that omits one is rejected.
            migrationBuilder.CreateTable(
                name: "TasnifServiceDtoPrice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StopListOptionId = table.Column<long>(type: "bigint", nullable: false),
                    VndPrice = table.Column<string>(type: "text", nullable: true),
                    Vat = table.Column<int>(type: "integer", nullable: false),
                    UsdPrice = table.Column<double>(type: "double precision", nullable: false),
                    EurPrice = table.Column<double>(type: "double precision", nullable: false),
                    TrpPrice = table.Column<double>(type: "double precision", nullable: false),
                    RegionAlushtaBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionNoviyBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionSimferopolBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionBahchisarayBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionEvpatoriyaBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionFeodosiyaBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionSaksBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionKerchBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionKrasnoperovBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionUgnetkiBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionDzhankoyBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionKurortnoeBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionLevadaBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionRaninoeBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionChernorechenskoeBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionPartizanskoeAirportBasePercent = table.Column<int>(type: "integer", nullable: false),
                    RegionCrimeaPoltavkaPercent = table.Column<int>(type: "integer", nullable: false),
                    RegionCrimeaKryakioPercent = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The key on Id is the only uniqueness rule here, so nothing stops one option
                    // from having several price rows.
                    table.PrimaryKey("PK_TasnifServiceDtoPrice", x => x.Id);
                    // Restrict on this link means the price rows must be removed before their
                    // StopListOptions row can be deleted. Otherwise the delete fails.
                    table.ForeignKey(
                        name: "FK_TasnifServiceDtoPrice_StopListOptions_StopListOptionId",
                        column: x => x.StopListOptionId,
                        principalTable: "StopListOptions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // PostgreSQL does not index foreign key columns automatically. This index speeds up
            // finding the options of one stop list and the Restrict check when a StopLists row is
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_StopListOptions_StopListId",
                table: "StopListOptions",
                column: "StopListId");

            // This index serves the same purpose for the price table. It speeds up lookups of
            // prices by option and the check made when an option is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_TasnifServiceDtoPrice_StopListOptionId",
                table: "TasnifServiceDtoPrice",
                column: "StopListOptionId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The child table is dropped first, because its foreign key still references
            // StopListOptions. Reversing these two calls would make the first drop fail.
            migrationBuilder.DropTable(
                name: "TasnifServiceDtoPrice");

            // Dropping StopListOptions also removes its index and its foreign key to StopLists.
            // The StopLists table itself and its rows stay untouched.
            migrationBuilder.DropTable(
                name: "StopListOptions");
        }
    }
}
