/*
 * Requests and a response for a worker's personal order, plus a bar-code print request. The create
 * and update requests have the same two members: an order payload and a kitchen comment.
 */
using System;
using System.Collections.Generic;
using TelviDor.Shared.DTO;

namespace TelviDor.Shared.Request
{
    public class CreateWorkerPersonalOrderRequest
    {
        public CreateUpdateWorkerPersonalOrderDto Order { get; set; }
        public string CommentToKitchen { get; set; }
    }

    public class UpdateWorkerPersonalOrderRequest
    {
        public CreateUpdateWorkerPersonalOrderDto Order { get; set; }
        public string CommentToKitchen { get; set; }
    }

    public class WorkerPersonalOrderResponse
    {
        public string OrderNumber { get; set; }
        public DateTime Created { get; set; }
        public string Comment { get; set; }
        public decimal Total { get; set; }
        public int WorkerArticulId { get; set; }
        /// <summary>
        /// WorkerCreatedId is nullable while WorkerArticulId is not, so a response can lack the
        /// creating worker.
        /// </summary>
        public int? WorkerCreatedId { get; set; }
    }

    /// <summary>
    /// Bar-code labels of an order, to be printed on the bar-code printer at BarCodeAddress.
    /// </summary>
    public class BarCodeRequest
    {
        public string OrderNumber { get; set; }
        public string BarCodeAddress { get; set; }
        public IEnumerable<OrderItemBarCodeModel> Items { get; set; }
    }
}
