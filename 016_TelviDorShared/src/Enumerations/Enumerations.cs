/*
 * Shared enums for sync mode, application type, report filters and warehouse labels. The file also
 * holds a wrapper for a page of transactions and a helper that appends a query string to a URL.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace TelviDor.Shared.Enumerations
{
    /// <summary>
    /// How the organisation synchronises; the registry holds it as text (see OrganizationTypeHelper).
    /// </summary>
    public enum SynchronizationType
    {
        // Offline is "no synchronisation": the default the code checks for (default(SynchronizationType), None).
        None,
        Offline = None,
        /// <summary>
        /// Offline is an alias of None, so numbering continues from None: Online is 1, OnlineV2 is
        /// 2, and Takeout is 12.
        /// </summary>
        Online,
        OnlineV2,
        Server,
        Sync,
        WithoutTerminal,
        Worker,
        Standard,
        Aggregator,
        DoubleFlow,
        CLOUD,
        Telvidor,
        Takeout
    }

    public enum ApplicationType
    {
        TabletApp,
        CallCenter
    }

    public enum ABCXYZDView
    {
        Product,
        Category
    }

    public enum XYZVariationPeriod
    {
        Day,
        Month
    }

    public enum DueFilterType
    {
        /// <summary>
        /// NoFilter and All are separate values; NoFilter is 0, so it is the default.
        /// </summary>
        NoFilter,
        All,
        Due,
        DueToday,
        DueAfter72Hours,
        DueAfter7Days
    }

    public enum WarehouseType
    {
        /// <summary>
        /// The display names are Russian labels, read through the DataAnnotations Display
        /// attribute.
        /// </summary>
        [Display(Name = "Склад ингредиентов")]
        IngredientWarehouse,
        [Display(Name = "Ингредиент")]
        Ingredient
    }

    public enum ReportOrderStatus
    {
        All
    }

    public enum ReportPaymentType
    {
        All,
        Order,
        Debt,
        PrePayment,
        PersonalOrder
    }

    public enum HasOrNotFilter
    {
        None,
        Has,
        NotHas
    }

    public enum TransactionOutcomeIncomeFilter
    {
        None,
        Income,
        Outcome
    }

    public class PaginationPaymentTransactionObject<T>
    {
        /// <summary>
        /// ItemsCount is set on its own rather than counted from Items, and the three totals are
        /// stored, not computed here.
        /// </summary>
        public int ItemsCount { get; set; }
        public IEnumerable<T> Items { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalOutcome { get; set; }
        public decimal Total { get; set; }
    }

    public static class QueryUtils
    {
        /// <summary>
        /// Keys and values are appended as given, with no escaping: "api/x/" with {a=1, b=2} gives
        /// "api/x?a=1&amp;b=2"; an empty dictionary returns the input unchanged.
        /// </summary>
        public static string BuildQueryParameters(string uriString, IDictionary<string, string> queries)
        {
            // An empty dictionary returns early; a null one fails here when Count is read.
            if (queries.Count == 0)
            {
                return uriString;
            }

            // Only one trailing slash is removed, so "api/x//" becomes "api/x/" before the '?' is
            // added.
            if (uriString.EndsWith("/"))
            {
                uriString = uriString.Substring(0, uriString.Length - 1);
            }

            // The delimiter is empty for the first pair and "&" for every later one, so no leading
            // or trailing '&' appears.
            string delimiter = string.Empty;
            StringBuilder builder = new StringBuilder(uriString);
            builder.Append('?');
            // Pairs are written in the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> kvp in queries)
            {
                builder.Append(delimiter + kvp.Key + "=" + kvp.Value);
                delimiter = "&";
            }
            return builder.ToString();
        }
    }
}
