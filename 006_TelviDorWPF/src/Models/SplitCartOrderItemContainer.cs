using System.Collections.Generic;
using System.Linq;
using TelviDor.WPF.Models.ViewModels;

namespace TelviDor.WPF.Models;

/// <summary>
/// Контейнер товарной позиции для корзины разделения счета.
/// Содержит полный перенос исходной позиции, но не принадлежит основной корзине.
/// </summary>
public class SplitCartOrderItemContainer : CartOrderItemContainer
{
    /// <summary>
    /// Only items with a positive OrderItemId, meaning ones that are saved, make up the source
    /// identity used by IsSameSource.
    /// </summary>
    public SplitCartOrderItemContainer(
        CartOrderItemContainer source,
        int guestIdentity) : this(source, source.OrderItems.Where(t => t.OrderItemId > 0).Select(t => t.OrderItemId)
            .ToList(), guestIdentity)
    {
    }

    private SplitCartOrderItemContainer(
        CartOrderItemContainer source,
        IReadOnlyList<int> sourceOrderItemIds,
        int guestIdentity,
        bool empty = false) : base(new ProductViewModel(source.Product), false,
        empty ? 0 : source.OriginalCount, guestIdentity)
    {
        SourceOrderItemIds = sourceOrderItemIds;

        var firstSourceOrderItem = source.OrderItems.FirstOrDefault();

        // Only the first source order item is carried over, and none into an empty container. The
        // container takes its count from source.OriginalCount, or 0 when empty.
        if (!empty && firstSourceOrderItem is not null)
            OrderItems.Add(firstSourceOrderItem);
    }

    public IReadOnlyList<int> SourceOrderItemIds { get; }

    public bool IsSameSource(CartOrderItemContainer other)
    {
        // Two split containers count as the same source only when their saved item ids match in
        // the same order.
        return other is SplitCartOrderItemContainer splitContainer &&
               splitContainer.SourceOrderItemIds.SequenceEqual(SourceOrderItemIds);
    }

    public SplitCartOrderItemContainer CreateEmpty(int guestIdentity)
    {
        // Reuses the saved id list so the new container stays linked to the same source item for
        // another guest.
        return new SplitCartOrderItemContainer(this, SourceOrderItemIds, guestIdentity, true);
    }
}
