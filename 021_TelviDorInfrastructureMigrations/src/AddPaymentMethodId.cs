/*
 * Entity Framework Core migration that adds a PaymentMethods table and links OrderPayments,
 * PrePayments and PayedOrderDebts to it through a new integer PaymentMethodId column. Up adds the
 * columns and creates the table with its account foreign key and index. It then seeds up to three
 * payment-method rows from main accounts. Finally it back-fills each payment table by matching the
 * table's existing PaymentMethod value to a seeded row, found by its GuidId. The order matters:
 * the columns must exist before they are filled, and the seed rows must exist before the updates
 * can look them up. Down removes the table and the three columns, so the back-filled links are
 * lost.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using System;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240619120028_AddPaymentMethodId")]
    public partial class AddPaymentMethodId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each new column is non-nullable, so the default 0 is what lets it be added to tables
            // that already hold rows. A row keeps 0 whenever none of the later updates matches it.
            migrationBuilder.AddColumn<int>(
                name: "PaymentMethodId",
                table: "PrePayments",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "PaymentMethodId",
                table: "PayedOrderDebts",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "PaymentMethodId",
                table: "OrderPayments",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Id is a PostgreSQL identity column generated by default, so the seed inserts below
            // leave it out and later read the generated value back through GuidId. No seed sets
            // CashBalance, so it stays null on seeded rows.
            migrationBuilder.CreateTable(
                name: "PaymentMethods",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    TitleInCheque = table.Column<string>(type: "text", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    AccountId = table.Column<int>(type: "integer", nullable: false),
                    GuidId = table.Column<string>(type: "text", nullable: true),
                    CashBalance = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentMethods", x => x.Id);
                    // With cascade, deleting an Accounts row also deletes every payment method
                    // whose AccountId points to it.
                    table.ForeignKey(
                        name: "FK_PaymentMethods_Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the foreign key column, so lookups of an account's payment methods and the
            // cascading delete from Accounts need no full scan.
            migrationBuilder.CreateIndex(
                name: "IX_PaymentMethods_AccountId",
                table: "PaymentMethods",
                column: "AccountId");
            // Each seed is an INSERT ... SELECT that copies the Id of one main account with the
            // given account Type. If no such account exists, the select yields no row and nothing
            // is inserted. If several match, LIMIT 1 without ORDER BY takes any one of them. The
            // GuidId literal is the fixed key the later updates use to find the generated Id.
            var sql1 = @"
                    Insert into ""PaymentMethods"" (""Title"",""TitleInCheque"",""Type"",""AccountId"",""GuidId"",""IsDeleted"")
                    select 'Наличные', 'Наличные' , 0, ""Id"" ,'59FFAC8D-ACE5-4758-8FB7-6C1F69713C37',false
                    from ""Accounts"" where ""Type"" = 0 and ""IsMain"" = true limit 1
                ";
                        var sql2 = @"
                    Insert into ""PaymentMethods"" (""Title"",""TitleInCheque"",""Type"",""AccountId"",""GuidId"",""IsDeleted"")
                    select 'Карта', 'Карта' , 1, ""Id"" ,'3C9889C8-1A85-4172-B3BA-0B0C91F05411',false
                    from ""Accounts"" where ""Type"" = 1 and ""IsMain"" = true limit 1
                ";

                        // This seed filters on the same account Type as the previous one, so both
                        // rows attach to a main account of that type, while the row's own Type
                        // column gets a different value.
                        var sql3 = @"
                    Insert into ""PaymentMethods"" (""Title"",""TitleInCheque"",""Type"",""AccountId"",""GuidId"",""IsDeleted"")
                    select 'Quavono', 'Quavono' , 2, ""Id"" ,'C4AAD2B3-8D99-4BD2-9647-8806136556CF',false
                    from ""Accounts"" where ""Type"" = 1 and ""IsMain"" = true limit 1
                ";
                        // The three seeds run before any update that reads PaymentMethods.
                        migrationBuilder.Sql(sql1);
                        migrationBuilder.Sql(sql2);
                        migrationBuilder.Sql(sql3);

                        // Each update joins the target table to a subquery that selects the seeded
                        // method's Id by GuidId, then writes that Id into rows with the matching
                        // old PaymentMethod value. For example, an OrderPayments row with
                        // PaymentMethod 0 receives the Id of the row seeded by sql1. If that seed
                        // inserted nothing, the subquery is empty, no row changes, and the value
                        // stays 0.
                        var sql4 = @"Update ""OrderPayments"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='59FFAC8D-ACE5-4758-8FB7-6C1F69713C37') as subQuery
                                            where op.""PaymentMethod"" = 0
                                        ";
                        var sql5 = @"Update ""OrderPayments"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='3C9889C8-1A85-4172-B3BA-0B0C91F05411') as subQuery
                                            where op.""PaymentMethod"" = 1
                                        ";

                        // Two old values, 2 and 3, both map to the third seeded row here.
                        var sql6 = @"Update ""OrderPayments"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='C4AAD2B3-8D99-4BD2-9647-8806136556CF') as subQuery
                                            where op.""PaymentMethod"" = 2 or op.""PaymentMethod"" = 3
                                        ";
                        migrationBuilder.Sql(sql4);
                        migrationBuilder.Sql(sql5);
                        migrationBuilder.Sql(sql6);

                        // Prepayments are back-filled only for old values 0 and 1, so a row with
                        // any other value keeps PaymentMethodId 0.
                        var sql7 = @"Update ""PrePayments"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='59FFAC8D-ACE5-4758-8FB7-6C1F69713C37') as subQuery
                                            where op.""PaymentMethod"" = 0
                                        ";
                        var sql8 = @"Update ""PrePayments"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='3C9889C8-1A85-4172-B3BA-0B0C91F05411') as subQuery
                                            where op.""PaymentMethod"" = 1
                                        ";
                        migrationBuilder.Sql(sql7);
                        migrationBuilder.Sql(sql8);

                        // PayedOrderDebts follows the same pattern as PrePayments and covers old
                        // values 0 and 1 only.
                        var sql9 = @"Update ""PayedOrderDebts"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='59FFAC8D-ACE5-4758-8FB7-6C1F69713C37') as subQuery
                                            where op.""PaymentMethod"" = 0
                                        ";
                        var sql10 = @"Update ""PayedOrderDebts"" op Set ""PaymentMethodId"" = subQuery.""Id"" 
                                        From
                                             (select ""Id"" from ""PaymentMethods"" where ""GuidId"" ='3C9889C8-1A85-4172-B3BA-0B0C91F05411') as subQuery
                                            where op.""PaymentMethod"" = 1
                                        ";
                        migrationBuilder.Sql(sql9);
                        migrationBuilder.Sql(sql10);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Up creates no foreign key from the three PaymentMethodId columns to this table, so
            // the table can be dropped before them. Up also leaves the old PaymentMethod columns
            // in place, so they remain after rollback.
            migrationBuilder.DropTable(
                name: "PaymentMethods");

            migrationBuilder.DropColumn(
                name: "PaymentMethodId",
                table: "PrePayments");

            migrationBuilder.DropColumn(
                name: "PaymentMethodId",
                table: "PayedOrderDebts");

            migrationBuilder.DropColumn(
                name: "PaymentMethodId",
                table: "OrderPayments");
        }
    }
}
