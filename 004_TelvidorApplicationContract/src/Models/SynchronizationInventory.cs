/*
 * Settable inventory document with its item lines. Each item records an ingredient's remainder
 * before and after the count, plus the difference.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationInventory
    {
        public int Id
        {
            get;
            set;
        }

        public DateTime CreatedAt
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public int WarehouseId
        {
            get;
            set;
        }
        public int WorkerId
        {
            get;
            set;
        }

        public IEnumerable<SynchronizationInventoryItem> Items
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The three remainder values are stored independently. For example, before 10 and after 7
    /// suggest a difference of -3, but DifferenceCount keeps whatever was set, and no sign
    /// convention is fixed here.
    /// </summary>
    public class SynchronizationInventoryItem
    {
        public int Id
        {
            get;
            set;
        }

        public decimal BeforeInventoryRemainder
        {
            get;
            set;
        }

        public decimal DifferenceCount
        {
            get;
            set;
        }

        public decimal AfterInventoryRemainder
        {
            get;
            set;
        }
        public int IngredientId
        {
            get;
            set;
        }
    }
}
