/*
 * Makes the PostgreSQL "Labels" text-array column of "OrderItems" nullable and rebuilds every
 * row's Labels from its "Label" text. Down turns NULLs back into empty arrays, then restores NOT
 * NULL and the empty-array default.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250913060824_OrderItem_Lable_Nullable")]
    public partial class OrderItem_Lable_Nullable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            // Without a default, inserts that omit Labels store NULL rather than an empty array.
            migrationBuilder.Sql(@"ALTER TABLE ""OrderItems"" ALTER COLUMN ""Labels"" DROP DEFAULT;");
            migrationBuilder.Sql(@"ALTER TABLE ""OrderItems"" ALTER COLUMN ""Labels"" DROP NOT NULL;");

            // Blank or NULL Label gives NULL. Text that looks like a list of codes is split on
            // whitespace runs with empty pieces dropped, so '0104601234567890 21ABCDEF' becomes
            // {0104601234567890,21ABCDEF}. Any other text, such as 'Red box', becomes the
            // one-element array {Red box}.
            migrationBuilder.Sql(@"
UPDATE ""OrderItems"" oi
SET ""Labels"" = CASE
    WHEN COALESCE(oi.""Label"", '') = '' THEN NULL

    -- Эвристика «это набор кодов»:
    --1) GS1 - похожие маркеры 01 / 02 / 10 / 21 + хвост
     -- 2) Есть длинный непробельный фрагмент(>= 18)
    --3) Есть 2 + подряд пробелов / пробельных
    WHEN oi.""Label"" ~'(^|[[:space:]])(01|02|10|21)[0-9A-Za-z]{6,}'
      OR oi.""Label"" ~'\S{18,}'
      OR oi.""Label"" ~'[[:space:]]{2,}'
    THEN(
        SELECT CASE
                 WHEN COALESCE(array_length(arr, 1), 0) = 0 THEN NULL
                 ELSE arr
               END
        FROM(
            SELECT ARRAY(
                SELECT x
                FROM(
                    SELECT btrim(s) AS x
                    FROM regexp_split_to_table(oi.""Label"", '[[:space:]]+') AS s
                ) t
                WHERE x <> ''
            ) AS arr
        ) z
    )

    -- Иначе считаем, что это обычный текст: одним элементом массива
    ELSE ARRAY[oi.""Label""]
END;

            ");


        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // NULLs must be replaced first, since SET NOT NULL fails while any row still holds
            // NULL.
            migrationBuilder.Sql(@"UPDATE ""OrderItems"" SET ""Labels"" = '{}'::text[] WHERE ""Labels"" IS NULL;");
            migrationBuilder.Sql(@"ALTER TABLE ""OrderItems"" ALTER COLUMN ""Labels"" SET NOT NULL;");
            migrationBuilder.Sql(@"ALTER TABLE ""OrderItems"" ALTER COLUMN ""Labels"" SET DEFAULT '{}'::text[];");
        }
    }
}
