/*
 * An order with its item lines, table, kitchen comment and derived display values. None of the
 * properties declared here raise change notifications.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Extenstions;
using System.Collections.ObjectModel;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class OrderedProduct : OrderBase
    {
        public int GroupNumber { get; set; }
        public string TableNumber { get; set; }
        public OrderType OrderType { get; set; }

        /// <summary>
        /// A null TableNumber concatenates as empty, leaving the type name followed by a single
        /// space.
        /// </summary>
        public string OrderTypeString => OrderType.GetNameFromOrderType() + " " + TableNumber;
        public string GuidId { get; set; }
        public bool IsPersonalWorkerOrder { get; set; }
        public string KitchenComment { get; set; }


        public bool HasComment => !string.IsNullOrWhiteSpace(KitchenComment);
        /// <summary>
        /// True only when OrderId is nonzero and CanMakeAsReady is set.
        /// </summary>
        public bool HasOrder => OrderId != 0 && CanMakeAsReady;
        public bool CanMakeAsReady { get; set; }


        public ObservableCollection<OrderedProductItem> OrderItems { get; set; }
    }
}
