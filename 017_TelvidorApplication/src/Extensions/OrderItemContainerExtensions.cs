/*
 * Builds an OrderItemContainer from worker personal order items, with newly created items and
 * updated items passed as separate sequences. Both sequences are mapped to
 * OrderItemCustomRepresenter with the same argument layout, so the container sees personal items
 * in the same shape as ordinary order items.
 */
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;

namespace Telvidor.Application.Extensions
{
    public static class OrderItemContainerExtensions
    {
        public static OrderItemContainer Create(IEnumerable<WorkerPersonalOrderItem> newCreated,
            IEnumerable<WorkerPersonalOrderItem> updated = default)
        {
            // The default for updated is null, so it is swapped for an empty sequence to give the
            // second Select a source.
            if (updated == null)
            {
                updated = Enumerable.Empty<WorkerPersonalOrderItem>();
            }

            // Select is deferred, so mapping runs when the container enumerates these sequences,
            // not here.
            // The personal order id takes the order id place of the representer.
            var newItems = newCreated.Select(x =>
                new OrderItemCustomRepresenter(x.Count, x.Price, x.ProductId, x.Total, false, x.Product?.Title, null,
                    x.Product?.PrintProductPropertyItem ?? PrintProductPropertyItem.kitchen, x.Created, x.GroupNumber,
                    x.WorkerPersonalOrderId, x.WorkerId, x.OrderItemState, default, x.Id, 0));

            // This uses the same mapping as for new items: a missing Product gives a null title
            // and falls back to the kitchen print target.
            var updatedItems = updated.Select(x => new OrderItemCustomRepresenter(x.Count, x.Price, x.ProductId,
                x.Total, false, x.Product?.Title, null,
                x.Product?.PrintProductPropertyItem ?? PrintProductPropertyItem.kitchen, x.Created, x.GroupNumber,
                x.WorkerPersonalOrderId, x.WorkerId, x.OrderItemState, default, x.Id, 0));

            return OrderItemContainer.Create(newItems, updatedItems);
        }
    }
}
