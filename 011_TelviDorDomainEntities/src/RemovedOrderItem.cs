/*
 * Builds a removal record for an order item by copying the item's fields, pricing, timing and
 * modifiers into a new entity marked as removed. FromOrderItem creates the record, and SetReason
 * can then fill in the cancellation details, which creation leaves empty.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Domain.Entities
{
    public class RemovedOrderItem : OrderItemBase, INeedSync, ISyncable
    {
        /// <summary>
        /// The orderItem argument must not be null, because its fields are read directly.
        /// CancelReasonId, ShouldWriteOffStock and CancelComment keep their defaults until
        /// SetReason is called.
        /// </summary>
        public static RemovedOrderItem FromOrderItem(OrderItem orderItem, int? workerId, DateTime removedDate)
        {
            // A null modifier collection counts as 0, so the item's price alone drives Total.
            var orderItemModifiersPrice = orderItem.OrderItemModifiers?.Sum(m => m.ChargedTotal) ?? 0;

            // Total adds the modifier sum to the unit price and multiplies by Count: Price 100
            // with modifiers 20 and 5 and Count 2 gives (100 + 25) * 2 = 250. An empty or null
            // modifier collection leaves RemovedOrderItemModifiers null rather than an empty list.
            return new RemovedOrderItem
            {
                Count = orderItem.Count,
                GroupNumber = orderItem.GroupNumber,
                GuestIdentity = orderItem.GuestIdentity,
                IsTakeAway = orderItem.IsTakeAway,
                OrderId = orderItem.OrderId,
                Price = orderItem.Price,
                ProductId = orderItem.ProductId,
                Comment = orderItem.Comment,
                Created = orderItem.Created,
                RemovedDate = removedDate,
                WorkerId = workerId,
                Total = (orderItem.Price + orderItemModifiersPrice) * orderItem.Count,
                OrderItemState = orderItem.OrderItemState,
                CompletedDateAt = orderItem.CompletedDateAt,
                StartedCookingAt = orderItem.StartedCookingAt,
                RemovedState = Enumerations.RemovedOrderItemState.Removed,
                Labels = orderItem.Labels,
                RemovedOrderItemModifiers = orderItem.OrderItemModifiers == null || !orderItem.OrderItemModifiers.Any() ? null : orderItem.OrderItemModifiers.Select(RemovedOrderItemModifier.FromOrderItemModifier).ToList(),
            };
        }

        public int? CancelReasonId { get; set; }
        public CancelReason CancelReason { get; set; }
        public bool ShouldWriteOffStock { get; set; }
        public string CancelComment { get; set; }
        public Enumerations.RemovedOrderItemState RemovedState { get; set; }
        public DateTime Created { get; set; }
        public DateTime RemovedDate { get; set; }

        /// <summary>
        /// FromOrderItem does not set this, so a new record starts with false.
        /// </summary>
        public bool NeedSync { get; set; }
        public ICollection<RemovedOrderItemModifier> RemovedOrderItemModifiers { get; set; }

        /// <summary>
        /// Overwrites all three cancellation fields together, so calling it again replaces an
        /// earlier reason, flag and comment. It leaves RemovedState and NeedSync unchanged.
        /// </summary>
        public void SetReason(int reasonId, bool withWriteoff, string comment)
        {
            CancelReasonId = reasonId;
            ShouldWriteOffStock = withWriteoff;
            CancelComment = comment;
        }
    }
}
