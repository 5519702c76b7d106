using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260507081005_AccountTransaction_ShiftOpening_SetAccountId")]
    public partial class AccountTransaction_ShiftOpening_SetAccountId : Migration
    {
        /// <summary>
        /// Every row with TransactionType 4 is overwritten, including rows that already had an
        /// AccountId. If no account has Type 0 with IsMain true, the subquery yields NULL and those
        /// rows lose their account. With several matches and no ORDER BY, which Id is used is
        /// unspecified.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Cash Opening Balance
            // تراکنش‌های ShiftOpening را به صندوق اصلی نسبت می‌دهد.
            migrationBuilder.Sql(
                @"
                UPDATE ""AccountTransactions"" t
                SET ""AccountId"" = (
                    SELECT a.""Id""
                    FROM ""Accounts"" a
                    WHERE a.""Type"" = 0
                      AND a.""IsMain"" = true
                    LIMIT 1
                )
WHERE t.""TransactionType"" = 4;

");
        }

        /// <summary>
        /// Up keeps no record of the earlier AccountId values, so they cannot be restored here.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // بازگردانی دقیق برنمی‌گردد (ممکن است همه رکوردها قبلا AccountId=NULL بوده باشند).
            // برای Down کاری انجام نمی‌دهیم تا از خطای ناهماهنگی جلوگیری شود.
        }
    }
}
