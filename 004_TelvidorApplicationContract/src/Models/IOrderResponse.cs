/*
 * Declares the order snapshot returned by order creation and by pre-order acceptance, and extended
 * by IOrderUpdateResponse. It gathers totals, discounts, service and delivery charges, table, hall
 * and customer data, items, payments and prepayment DTOs.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models.Common;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    /// <summary>
    /// When an order is created returns an IOrderResponse 
    /// </summary>
    public interface IOrderResponse
    {
        /// <summary>
        /// Nullable, so a response may carry no creating worker id; WorkerCreatedName is a separate
        /// string.
        /// </summary>
        int? WorkerCreatedId { get; set; }
        string WorkerCreatedName { get; set; }
        int OrderId { get; set; }
        decimal Total { get; set; }
        decimal ItemTotal { get; set; }
        decimal TotalDiscount { get; set; }
        decimal LoyaltyDiscount { get; set; }
        decimal ServicePercentage { get; set; }
        decimal DeliverPrice { get; set; }
        int? TableModelId { get; set; }
        DateTime CreatedAt { get; set; }
        string OrderNumber { get; set; }
        OrderType OrderType { get; set; }
        string TableTitle { get; set; }
        string HallTitle { get; set; }
        bool ToTheDoor { get; set; }
        /// <summary>
        /// Nullable, so an order may have no customer id while CustomerPhoneNumber is still a plain
        /// string.
        /// </summary>
        int? CustomerId { get; set; }
        string CustomerPhoneNumber { get; set; }
        int AppliedVersion { get; set; }
        bool HasService { get; set; }
        IEnumerable<IAmOrderItem> OrderItems { get; set; }
        IEnumerable<IPaymentData> OrderPayments { get; set; }
        /// <summary>
        /// Prepayments use a shared DTO type, unlike OrderPayments, which use IPaymentData.
        /// </summary>
        IEnumerable<PreOrderPrePaymentGetDto> PrePaymentGetDto { get; set; }
    }
}
