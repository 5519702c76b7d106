/*
 * Describes an order for a kitchen view: its id, table id and title, kitchen comment, order
 * number, flags for new and worker personal orders, creation time, order type and the worker who
 * created it, all set through the constructor.
 */
using System;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Events
{
    public class KitchenUIOrder
    {
        public KitchenUIOrder(int orderId,
                              int? tableModelId,
                              string tableTitle,
                              string kitchenComment,
                              string orderNumber,
                              bool isNewOrder,
                              bool isPersonalWorkerOrder,
                              DateTime createdAt,
                              OrderType orderType,
                              int? workerCreatedId = null)
        {
            OrderId = orderId;
            TableModelId = tableModelId;
            TableTitle = tableTitle;
            KitchenComment = kitchenComment;
            OrderNumber = orderNumber;
            IsNewOrder = isNewOrder;
            IsPersonalWorkerOrder = isPersonalWorkerOrder;
            CreatedAt = createdAt;
            OrderType = orderType;
            WorkerCreatedId = workerCreatedId;
        }

        public int OrderId { get; set; }
        /// <summary>
        /// Nullable; TableTitle is set separately, and nothing here keeps the two consistent.
        /// </summary>
        public int? TableModelId { get; set; }
        public string TableTitle { get; set; }
        public string KitchenComment { get; set; }
        /// <summary>
        /// A string, unlike the int OrderId, so it can hold a formatted number.
        /// </summary>
        public string OrderNumber { get; set; }
        public bool IsNewOrder { get; set; }
        public bool IsPersonalWorkerOrder { get; set; }
        public DateTime CreatedAt { get; set; }
        public OrderType OrderType { get; set; }
        public int? WorkerCreatedId { get; set; }
    }
}
