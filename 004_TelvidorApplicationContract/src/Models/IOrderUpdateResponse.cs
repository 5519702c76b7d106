/*
 * Extends the order response with completion, table-union, updating worker, external payment and
 * status fields for an order that has been changed.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using System;

namespace Telvidor.Application.Contract.Models
{
    /// <summary>
    /// When an order is updated returns an IOrderUpdateResponse 
    /// </summary>
    public interface IOrderUpdateResponse : IOrderResponse
    {
        /// <summary>
        /// Has only a getter, unlike every other member here, so callers can read completion but
        /// cannot set it through this contract.
        /// </summary>
        bool IsCompleted { get; }
        bool IsUnioned { get; set; }
        string UnionedTablesIdList { get; set; }
        string WorkerUpdatedName { get; set; }
        DateTime CompletedAt { get; set; }
        OrderItemContainer OrderItemContainer { get; set; }
        ExternalPaymentStatus ExternalPaymentStatus { get; set; }
        OrderStatus Status { get; set; }
    }
}
