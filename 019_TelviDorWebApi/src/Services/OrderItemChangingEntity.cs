/*
 * Holds the order fields that NotificationManager turns into a kitchen notification. It can be
 * filled from an Order, an OrderItemChangingEntityModel or a WorkerPersonalOrder, and each
 * constructor copies a different set of properties.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.WebApi.Services;

public class OrderItemChangingEntity
{
    /// <summary>
    /// isNewOrder defaults to true. IsYandex is set only when ExternalOrder equals
    /// ExternalOrderType.Yandex, and IsPersonalWorkerOrder stays false.
    /// </summary>
    public OrderItemChangingEntity(Order order, bool isNewOrder = true, string commentToKitchen = null)
    {
        OrderId = order.Id;
        OrderNumber = order.OrderNumber;
        Total = order.Total;
        CreatedAt = order.Created;
        WorkerCreatedId = order.WorkerCreateId;
        IsNewOrder = isNewOrder;
        KitchenComment = commentToKitchen;
        TableModelId = order.TableModelId;
        OrderType = order.OrderType;
        IsYandex = order.ExternalOrder == ExternalOrderType.Yandex;
    }

    /// <summary>
    /// The model's Id becomes OrderId and its Date becomes CreatedAt. IsYandex is copied as given.
    /// </summary>
    public OrderItemChangingEntity(OrderItemChangingEntityModel orderItemChangingEntityModel)
    {
        OrderId = orderItemChangingEntityModel.Id;
        TableModelId = orderItemChangingEntityModel.TableModelId;
        OrderNumber = orderItemChangingEntityModel.OrderNumber;
        Total = orderItemChangingEntityModel.Total;
        CreatedAt = orderItemChangingEntityModel.Date;
        OrderType = orderItemChangingEntityModel.OrderType;
        WorkerCreatedId = orderItemChangingEntityModel.WorkerCreateId;
        IsNewOrder = orderItemChangingEntityModel.IsNewOrder;
        KitchenComment = orderItemChangingEntityModel.KitchenComment;
        IsYandex = orderItemChangingEntityModel.IsYandex;
    }

    /// <summary>
    /// Sets IsPersonalWorkerOrder and leaves TableModelId null, so NotificationManager skips the
    /// table lookup. OrderType stays at its enum default and IsYandex stays false.
    /// </summary>
    public OrderItemChangingEntity(WorkerPersonalOrder order, bool isNewOrder, string kitchenComment)
    {
        OrderId = order.Id;
        OrderNumber = order.OrderNumber;
        Total = order.Total;
        CreatedAt = order.Created;
        WorkerCreatedId = order.WorkerCreatedId;
        IsNewOrder = isNewOrder;
        KitchenComment = kitchenComment;
        IsPersonalWorkerOrder = true;
    }

    public bool IsYandex { get; set; }

    public int OrderId { get; set; }

    public int? TableModelId { get; set; }

    public string KitchenComment { get; set; }

    public string OrderNumber { get; set; }

    public bool IsNewOrder { get; set; }

    public bool IsPersonalWorkerOrder { get; set; }

    public decimal Total { get; set; }

    public DateTime CreatedAt { get; set; }

    public OrderType OrderType { get; set; }

    public int? WorkerCreatedId { get; set; }
}
