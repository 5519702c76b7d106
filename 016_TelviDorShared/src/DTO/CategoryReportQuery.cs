/*
 * Holds the filters for a category report as plain values. These are a date range, an IgnoreDate
 * flag, ids and numbers that narrow orders, external order data, and flags for fiscal-only, worker
 * personal and not-closed orders.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace TelviDor.Shared.DTO
{
    public class CategoryReportQuery
    {
        public DateTime From { get; set; }

        public DateTime To { get; set; }

        /// <summary>
        /// OrderType is a plain int here, not an enum, so any integer passes through unchecked.
        /// </summary>
        public int OrderType { get; set; }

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
        public bool IgnoreDate { get; set; }

        public int CategoryId { get; set; }

        public IEnumerable<int> C { get; set; }

        public bool IncludeNotClosedOrders { get; set; }
    }
}
