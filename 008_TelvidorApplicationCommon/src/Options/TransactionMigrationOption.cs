/*
 * Holds the single year setting for transaction migration, stored under the Key name.
 */
namespace Telvidor.Application.Common.Options
{
    public class TransactionMigrationOption
    {
        public static string Key = "TransactionMigrationOption";

        public int Year { get; set; }
    }
}
