/*
 * Mutable data carrier describing a created or changed order, filled once through its constructor
 * and editable afterwards through public setters.
 */
using System;
using TelviDor.Domain.Entities;

namespace TelviDor.WebApi.Services
{
    public class OrderItemChangingEntityModel
    {
        /// <summary>
        /// Only isYandex is optional and defaults to false; the nullable table and creating-worker
        /// ids may be null. The parameter order differs from the property order, so callers must
        /// pass arguments positionally in this sequence.
        /// </summary>
        public OrderItemChangingEntityModel(int id,
            int? tableModelId,
            string orderNumber,
            decimal total,
            DateTime date,
            OrderType orderType,
            int? workerCreateId,
            bool isNewOrder,
            string kitchenComment,
            bool isYandex = false)
        {
            Id = id;
            TableModelId = tableModelId;
            OrderNumber = orderNumber;
            Total = total;
            Date = date;
            OrderType = orderType;
            WorkerCreateId = workerCreateId;
            IsNewOrder = isNewOrder;
            KitchenComment = kitchenComment;
            IsYandex = isYandex;
        }

        public int Id { get; set; }
        public int? TableModelId { get; set; }
        public string OrderNumber { get; set; }
        public decimal Total { get; set; }
        public DateTime Date { get; set; }
        public OrderType OrderType { get; set; }
        public int? WorkerCreateId { get; set; }
        public bool IsNewOrder { get; set; }
        public bool IsYandex { get; set; }
        public string KitchenComment { get; set; }
    }
}
