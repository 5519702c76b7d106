/*
 * Changes column types on two Wildberries report tables in PostgreSQL using raw SQL instead of
 * model-generated operations. Text date columns are parsed into TIMESTAMP with a fixed
 * day-month-year, 24-hour format, srid is cast to BIGINT, and four other columns are cast to
 * VARCHAR. The statements run in the order written inside Up. Down contains no operations, so
 * reverting this migration leaves the column types as Up set them.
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
    [Migration("20240311114607_TransactionArticul")]
    public partial class TransactionArticul : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // to_timestamp returns a time-zone-aware value, and converting it to plain TIMESTAMP
            // uses the session time zone. Any existing value that does not match the format makes
            // the whole ALTER fail.
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_expence_cost
        ALTER COLUMN create_date TYPE TIMESTAMP USING to_timestamp(create_date, 'DD-MM-YYYY HH24:MI:SS')
    ");

            // Day comes before month, so a stored value beginning 02-01 is read as day two of
            // month one.
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_expence_cost
        ALTER COLUMN start_date TYPE TIMESTAMP USING to_timestamp(start_date, 'DD-MM-YYYY HH24:MI:SS')
    ");

            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_expence_cost
        ALTER COLUMN end_date TYPE TIMESTAMP USING to_timestamp(end_date, 'DD-MM-YYYY HH24:MI:SS')
    ");

            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_expence_cost
        ALTER COLUMN cash_pay_date TYPE TIMESTAMP USING to_timestamp(cash_pay_date, 'DD-MM-YYYY HH24:MI:SS')
    ");

            // The same parsing rule is applied to the detailed report table, with one statement
            // per column.
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN create_date TYPE TIMESTAMP USING to_timestamp(create_date, 'DD-MM-YYYY HH24:MI:SS')
    ");

            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN order_dt TYPE TIMESTAMP USING to_timestamp(order_dt, 'DD-MM-YYYY HH24:MI:SS')
    ");

            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN sale_dt TYPE TIMESTAMP USING to_timestamp(sale_dt, 'DD-MM-YYYY HH24:MI:SS')
    ");

            // Each column is rewritten by its own statement, so a bad value in rr_dt stops the
            // migration at this point.
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN rr_dt TYPE TIMESTAMP USING to_timestamp(rr_dt, 'DD-MM-YYYY HH24:MI:SS')
    ");

            // Преобразование столбцов типа INT (с последующей попыткой преобразования в BIGINT)
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN srid TYPE BIGINT USING srid::BIGINT
    ");

            // Преобразование столбцов типа VARCHAR
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN quantity TYPE VARCHAR USING quantity::VARCHAR
    ");

            // Casting to VARCHAR without a length keeps the full text form of each existing value.
            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN predicate_katebank_percent TYPE VARCHAR USING predicate_katebank_percent::VARCHAR
    ");

            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN predicate_katebank TYPE VARCHAR USING predicate_katebank::VARCHAR
    ");

            migrationBuilder.Sql(@"
        ALTER TABLE public.wildberries_reportitemdetailed
        ALTER COLUMN predicate_ff_katebank TYPE VARCHAR USING predicate_ff_katebank::VARCHAR
    ");

  
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        
        }
    }
}
