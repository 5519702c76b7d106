using System;
using System.Linq.Expressions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Services.Orders
{
    internal static class OrderSelectors
    {
        /// <summary>
        /// Projects the order fields that ValidateOrder and the item moves read; an order without a
        /// shift gets DateTime.MinValue as the shift close time.
        /// </summary>
        public static readonly Expression<Func<Order, OrderMin>> ToOrderMin = order => new OrderMin
        {
            Id = order.Id,
            Closed = order.Closed,
            WorkerShiftClosedAt = order.WorkerShiftId == null ? DateTime.MinValue : order.WorkerShift.Closed,
            IsCanceled = order.IsCanceled,
            SendedToTax = order.SendedToTax,
            IsYandex = order.ExternalOrder == ExternalOrderType.Yandex,
            Restored = order.Restored,
            ServicePercentage = order.ServicePercentage,
            ProductGroupId = order.ProductGroupId,
            IsSplitted = order.ParentOrderId != null,
            IsUnioned = order.IsUnioned,
            UnionedMainOrderId = order.UnionedMainOrderId,
            TableId = order.TableModelId,
            ExternalPaymentStatus = order.ExternalPaymentStatus,
            OrderType = order.OrderType
        };
    }
}
