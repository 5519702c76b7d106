/*
 * Result of joining tables: the main table and order ids, the joined order ids, kitchen data and
 * an OrderItemContainer, all settable and unchecked.
 */
using Telvidor.Application.Contract.Models.Common;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class TableUnionedResult
    {
        public int MainTableId
        {
            get;
            set;
        }

        public int MainOrderId
        {
            get;
            set;
        }

        public IOrderKitchenData OrderKitchenData
        {
            get;
            set;
        }
        
        public IEnumerable<int> UnionedOrdersIdList
        {
            get;
            set;
        }
        
        public OrderItemContainer OrderItemContainer
        {
            get;
            set;
        }
    }
}
