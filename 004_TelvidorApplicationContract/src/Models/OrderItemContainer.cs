/*
 * Groups the order items touched by one change into three sets: newly created, updated and
 * removed. It builds the list sent to the kitchen and reports whether any set holds items. The
 * constructor and both Create methods start every set at empty rather than null where they can.
 */
using System.Collections.Generic;
using System.Linq;

using Telvidor.Application.Contract.Models.Common;

namespace Telvidor.Application.Contract.Models
{
    public class OrderItemContainer
    {
        /// <summary>
        /// Sets all three sets to empty, so callers can enumerate them without null checks.
        /// </summary>
        public OrderItemContainer()
        {
            this.NewCreatedOrderItems = Enumerable.Empty<IAmOrderItem>();
            this.UpdatedOrderItems    = Enumerable.Empty<IAmOrderItem>();
            this.RemovedOrderItem     = Enumerable.Empty<IAmOrderItem>();
        }

        /// <summary>
        /// Only newCreated is stored as given, so a null stays null. A missing updated set becomes
        /// empty, and the removed set is always empty.
        /// </summary>
        public static OrderItemContainer Create(IEnumerable<IAmOrderItem> newCreated,
                                                IEnumerable<IAmOrderItem> updated = null)
            => new OrderItemContainer
            {
                NewCreatedOrderItems = newCreated,
                UpdatedOrderItems    = updated ?? Enumerable.Empty<IAmOrderItem>(),
                RemovedOrderItem     = Enumerable.Empty<IAmOrderItem>(),
            };

        /// <summary>
        /// newCreated is again stored as given, while null updated or removed sets are replaced
        /// with empty ones.
        /// </summary>
        public static OrderItemContainer Create(IEnumerable<IAmOrderItem> newCreated, IEnumerable<IAmOrderItem> updated, IEnumerable<IAmOrderItem> removed)
            => new OrderItemContainer
            {
                NewCreatedOrderItems = newCreated,
                UpdatedOrderItems    = updated ?? Enumerable.Empty<IAmOrderItem>(),
                RemovedOrderItem     = removed ?? Enumerable.Empty<IAmOrderItem>(),
            };

        public IEnumerable<IAmOrderItem> NewCreatedOrderItems { get; set; }

        public IEnumerable<IAmOrderItem> UpdatedOrderItems { get; set; }

        public IEnumerable<IAmOrderItem> RemovedOrderItem { get; set; }
        
        /// <summary>
        /// Собирает в себе предметы заказов, которые только что были созданны и заобавлены в заказ,
        /// а также те предметы заказа, которые были только что удалены из заказа.
        /// Для удаленных предметов заказов количество, сумма и цена
        /// устанавливаются отрицательными значениями
        /// </summary>
        public IEnumerable<IAmOrderItem> BuildItemsForKitchen()
            => this.NewCreatedOrderItems.Concat(this.RemovedOrderItem.Select(t =>
                                                {
                                                    // The sign flips change the removed item objects in
                                                    // place. For example, Count 2, Price 150 and Total
                                                    // 300 become -2, -150 and -300. A second call flips
                                                    // them back. ToList runs the Select once per call,
                                                    // and a null NewCreatedOrderItems makes Concat
                                                    // throw.
                                                    t.Count = -t.Count;
                                                    t.Total = -t.Total;
                                                    t.Price = -t.Price;
                                                    return t;
                                                })).ToList();

        /// <summary>
        /// Safe with null sets. For example, with an empty new set, a null updated set and one
        /// removed item, the result is true.
        /// </summary>
        public bool CollectionContainsAnyItems
            => this.NewCreatedOrderItems != null  && this.NewCreatedOrderItems.Any()
            || this.UpdatedOrderItems    != null  && this.UpdatedOrderItems.Any()
            || this.RemovedOrderItem     != null  && this.RemovedOrderItem.Any();
    }
}
