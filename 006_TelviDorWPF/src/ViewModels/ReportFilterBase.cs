/*
 * Turns report filter settings into a dictionary of string query parameters. BuildQuery writes
 * each filter property under a fixed key through the overloaded Add helpers, then adds the date
 * range and paging values when those objects are passed. The helpers skip only null values and
 * null or whitespace strings, so zero ints and false bools are still written. A later write to the
 * same key replaces the earlier value.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.WPF.Models.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace TelviDor.WPF.ViewModels
{
    public class ReportFilterBase
    {
        /// <summary>
        /// The default of -1 is an int, so BuildQuery always sends it as "-1" rather than leaving
        /// the key out.
        /// </summary>
        public int OrderType { get; set; } = -1;

        public int PaymentMethodId { get; set; }

        public bool OnlyFiskal { get; set; }

        public int TableId { get; set; }

        public int HallId { get; set; }

        public int ProductGroupId { get; set; }

        public string OrderNumber { get; set; }

        public string ShiftNumber { get; set; }

        public bool ExcludeWorkerPersonalOrder { get; set; }
        public ExternalOrderType ExternalOrderType { get; set; }
        public string ExternalName { get; set; }

        /// <summary>
        /// Builds a new dictionary on each call, and either argument may be null to leave out that
        /// group of keys.
        /// </summary>
        public virtual IDictionary<string, string> BuildQuery(DateTimeFilter dateTimeFilter = null, PaginationHelper paginationHelper = null)
        {
            var d = new Dictionary<string, string>(StringComparer.Ordinal);
            Add(d, "orderType", OrderType);
            Add(d, "paymentMethodId", PaymentMethodId);
            Add(d, "onlyFiskal", OnlyFiskal);
            Add(d, "tableId", TableId);
            Add(d, "hallId", HallId);
            Add(d, "productGroupId", ProductGroupId);
            Add(d, "orderNumber", OrderNumber);
            Add(d, "shiftNumber", ShiftNumber);
            Add(d, "excludeWorkerPersonalOrder", ExcludeWorkerPersonalOrder);
            // The enum is written as its underlying number, so an enum member whose value is 2
            // becomes "2", and the key is always present.
            d["externalOrderType"] = Convert.ToInt32(ExternalOrderType).ToString();
            Add(d, "externalName", ExternalName);

            if (dateTimeFilter != null)
            {
                // In a custom format, '/' is replaced by the culture's date separator, so the
                // invariant culture is used to keep the text the same on every machine.
                Add(d, "from", dateTimeFilter.FromDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                Add(d, "to", dateTimeFilter.ToDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
            }

            if (paginationHelper != null)
            {
                Add(d, "currentPage", paginationHelper.CurrentPage);
                Add(d, "pageSize", paginationHelper.ItemsPerPage);
            }

            return d;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected static void Add(IDictionary<string, string> d, string key, int? value)
        {
            if (value.HasValue)
            {
                d[key] = value.Value.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected static void Add(IDictionary<string, string> d, string key, bool? value)
        {
            if (value.HasValue)
            {
                // These are lowercase literals, unlike bool.ToString, which gives "True" or
                // "False".
                d[key] = value.Value ? "true" : "false";
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected static void Add(IDictionary<string, string> d, string key, string value)
        {
            // A value such as "  " is treated as absent, while any other text is stored as given,
            // without trimming.
            if (!string.IsNullOrWhiteSpace(value))
            {
                d[key] = value;
            }
        }
    }
}
