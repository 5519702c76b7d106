/*
 * Describes the separation of joined tables for an order: whether to reset the order, the table
 * ids to reset, the table ids to set free and the full list of joined tables.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Events
{
    public class UnionedTableSeparatedEvent
    {
        public UnionedTableSeparatedEvent(int orderId,
                                          bool resetOrder,
                                          IEnumerable<int> tablesIdShouldBeReset,
                                          IEnumerable<int> tablesIdShouldBeSetToFree,
                                          IEnumerable<int> unionedTablesIdList)
        {
            OrderId = orderId;
            TablesIdShouldBeReset = tablesIdShouldBeReset;
            TablesIdShouldBeSetToFree = tablesIdShouldBeSetToFree;
            UnionedTablesIdList = unionedTablesIdList;
            // ResetOrder is assigned last even though it is the second parameter; each assignment
            // is independent, so the order has no effect.
            ResetOrder = resetOrder;
        }

        public int OrderId { get; set; }
        /// <summary>
        /// The sequences are kept as the references passed in, so a lazy query would run again each
        /// time one of these lists is enumerated.
        /// </summary>
        public IEnumerable<int> TablesIdShouldBeReset { get; set; }
        public IEnumerable<int> TablesIdShouldBeSetToFree { get; set; }
        public IEnumerable<int> UnionedTablesIdList { get; set; }

        public bool ResetOrder { get; set; }
    }
}
