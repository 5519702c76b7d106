/*
 * Describes a return of an order within a worker shift, made of product lines, ingredient lines
 * and one payment, each with its own SyncId. Only OrderReturnDto has a route; the line and payment
 * types travel nested inside it.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderReturnDto : IDto
    {
        public string Url => "desktop/OrderReturn";
        public int Id { get; set; }

        public int OrderId { get; set; }

        public DateTime ReturnDate { get; set; }

        /// <summary>
        /// CanceledDate and CanceledById are both nullable and are set independently.
        /// </summary>
        public DateTime? CanceledDate { get; set; }

        public string Reason { get; set; }

        public bool ReturnToWarehouse { get; set; }

        public int Status { get; set; }

        public int CreatedById { get; set; }

        public int? CanceledById { get; set; }

        public Guid SyncId { get; set; }

        public int WorkerShiftId { get; set; }

        public IEnumerable<OrderReturnLineDto> OrderReturnLines { get; set; }

        public IEnumerable<OrderReturnIngredientLineDto> OrderReturnIngredientLines { get; set; }

        public OrderReturnPaymentDto OrderReturnPayment { get; set; }
    }

    public class OrderReturnIngredientLineDto
    {
        public decimal SelfPrice { get; set; }

        public decimal TotalConsumeCount { get; set; }

        public int IngredientId { get; set; }

        public int WarehouseId { get; set; }

        public Guid SyncId { get; set; }
    }

    /// <summary>
    /// Carries both a string GuidId and a Guid SyncId, and nothing here ties them together.
    /// </summary>
    public class OrderReturnPaymentDto
    {
        public decimal Amount { get; set; }

        public string GuidId { get; set; }
        public Guid SyncId { get; set; }
    }
}
