/*
 * Pair of a table id and an order id; Int32 is the same type as int.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class StopServiceResult
    {
        public int TableId
        {
            get;
            set;
        }

        public Int32 OrderId
        {
            get;
            set;
        }
    }
}
