/*
 * Full snapshot of an order as returned to callers. It holds the ids, workers, customer, totals,
 * discounts, service and delivery amounts, times, type, table and hall titles, kitchen comment,
 * flags, items, payments and prepayments. IsCompleted is derived from CompletedAt rather than
 * stored. UpdatedOrderResponse extends it with union, status and external-payment data.
 */
using Telvidor.Application.Contract.Models.Common;

using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class OrderResponse : IOrderResponse
    {
        /// <summary>
        /// Copies each parameter into a property, renaming some along the way: workerName goes to
        /// WorkerCreatedName, comment to CommentToKitchen, delivery to DeliverPrice, paymentOrders
        /// to OrderPayments and prePaymentGetDtos to PrePaymentGetDto. LoyaltyDiscount is not a
        /// parameter, so it stays 0 unless assigned later.
        /// </summary>
        public OrderResponse(int orderId, int? tableModelId, int? workerCreatedId, int? customerId, string customerPhoneNumber, decimal total, decimal itemTotal, decimal totalDiscount, decimal delivery, decimal servicePercentage, DateTime createdAt, DateTime completedAt, OrderType orderType, string orderNumber, string workerName, string tableTitle, string hallTitle, string comment, bool toTheDoor, bool sendTax, bool hasService, int appliedVersion, IEnumerable<IAmOrderItem> orderItems, IEnumerable<IPaymentData> paymentOrders, IEnumerable<PreOrderPrePaymentGetDto> prePaymentGetDtos)
        {
            OrderId = orderId;
            CreatedAt = createdAt;
            OrderNumber = orderNumber;
            OrderType = orderType;
            OrderItems = orderItems;
            HallTitle = hallTitle;
            TableTitle = tableTitle;
            WorkerCreatedName = workerName;
            TableModelId = tableModelId;
            Total = total;
            OrderPayments = paymentOrders;
            ToTheDoor = toTheDoor;
            TotalDiscount = totalDiscount;
            DeliverPrice = delivery;
            ServicePercentage = servicePercentage;
            PrePaymentGetDto = prePaymentGetDtos;
            WorkerCreatedId = workerCreatedId;
            CustomerId = customerId;
            ItemTotal = itemTotal;
            CompletedAt = completedAt;
            CommentToKitchen = comment;
            SendTax = sendTax;
            AppliedVersion = appliedVersion;
            HasService = hasService;
            CustomerPhoneNumber = customerPhoneNumber;
        }

        public int? WorkerCreatedId { get; set; }

        public string WorkerCreatedName { get; set; }

        public int OrderId { get; set; }

        public decimal Total { get; set; }

        public decimal ItemTotal { get; set; }

        public decimal TotalDiscount { get; set; }

        public decimal LoyaltyDiscount { get; set; }

        public decimal ServicePercentage { get; set; }

        public decimal DeliverPrice { get; set; }

        public int? TableModelId { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// This is not nullable, so an order that is not completed is marked by DateTime.MinValue.
        /// </summary>
        public DateTime CompletedAt { get; set; }

        public string OrderNumber { get; set; }

        public OrderType OrderType { get; set; }

        public string TableTitle { get; set; }

        public string HallTitle { get; set; }

        public string CommentToKitchen { get; set; }

        public bool ToTheDoor { get; set; }

        public bool SendTax { get; set; }

        public bool HasService { get; set; }

        public int? CustomerId { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public int AppliedVersion { get; set; }

        /// <summary>
        /// DateTime.MinValue acts as the "not completed" marker. A default DateTime gives false,
        /// and any other time gives true.
        /// </summary>
        public bool IsCompleted => this.CompletedAt != DateTime.MinValue;

        public IEnumerable<IAmOrderItem> OrderItems { get; set; }

        public IEnumerable<IPaymentData> OrderPayments { get; set; }

        public IEnumerable<PreOrderPrePaymentGetDto> PrePaymentGetDto { get; set; }
    }
}
