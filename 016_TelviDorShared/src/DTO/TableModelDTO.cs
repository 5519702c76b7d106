/*
 * Describes a table for a hall view. It combines the inherited order summary with the table's
 * title, hall, occupancy flags, guest counts, service data, layout position and the ids of tables
 * joined with it.
 */
using TelviDor.Shared.Models;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class TableModelDTO: OrderBaseDTO
    {
        public int Priority { get; set; }
        public int TableModelId { get; set; }
        public string TableTitle { get; set; }
        public int HallId { get; set; }
        public bool HasOrder { get; set; }
        public bool IsBusy { get; set; } = false;
        public int GuestCount { get; set; }
        public int GuestIdentity { get; set; }
        public bool IsChildOrder { get; set; }
        public bool IsUnioned { get; set; }
        public bool HasService { get; set; }
        public decimal ServiceCost { get; set; }
        public GetOrderServiceDto Service { get; set; }
        public bool HaveOtherOrders { get; set; }
        public int? CreatedByWorkerId { get; set; }
        public int? DafaultServiceId { get; set; }
        public int? WaiterId { get; set; }
        public ElementPositionDto LayoutPosition { get; set; }
        /// <summary>
        /// Has no default, so it stays null rather than empty when no joined tables are set.
        /// </summary>
        public IEnumerable<int> UnionedTablesIdList { get; set; }
        public bool HasExternalPayment { get; set; }
    }
}
