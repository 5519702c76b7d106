/*
 * Order snapshot returned after an order is updated. It reuses every OrderResponse field through
 * the base constructor and adds union state, unioned table ids, external payment status, order
 * status, the updating worker's name and the OrderItemContainer holding the items the change
 * touched.
 */
using Telvidor.Application.Contract.Models.Common;

using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class UpdatedOrderResponse : OrderResponse, IOrderUpdateResponse
    {
        /// <summary>
        /// Forwards the shared arguments to OrderResponse in its parameter order, with
        /// commentToKichen becoming CommentToKitchen, and then sets the union, external-payment and
        /// status fields. WorkerUpdatedName and OrderItemContainer are not parameters, so they stay
        /// null until assigned.
        /// </summary>
        public UpdatedOrderResponse(int orderId, int? tableModelId, int? workerCreatedId, int? customerId, string customerPhoneNumber, decimal total, decimal itemTotal, decimal totalDiscount, decimal delivery, decimal servicePercentage, DateTime createdAt, DateTime completedAt, OrderType orderType, string orderNumber, string workerName, string tableTitle, string hallTitle, string commentToKichen, bool toTheDoor, bool sendTax, bool isUnioned, string unionedTablesIdList, ExternalPaymentStatus externalPaymentStatus, OrderStatus status, int appliedVersion, bool hasService, IEnumerable<IAmOrderItem> orderItems, IEnumerable<IPaymentData> paymentOrders, IEnumerable<PreOrderPrePaymentGetDto> prePaymentGetDtos)
            : base(orderId, tableModelId, workerCreatedId, customerId, customerPhoneNumber, total, itemTotal, totalDiscount, delivery, servicePercentage, createdAt, completedAt, orderType, orderNumber, workerName, tableTitle, hallTitle, commentToKichen, toTheDoor, sendTax, hasService, appliedVersion, orderItems, paymentOrders, prePaymentGetDtos)
        {
            IsUnioned = isUnioned;
            UnionedTablesIdList = unionedTablesIdList;
            ExternalPaymentStatus = externalPaymentStatus;
            Status = status;
            CustomerPhoneNumber = customerPhoneNumber;
        }

        public string WorkerUpdatedName { get; set; }

        public OrderItemContainer OrderItemContainer { get; set; }

        public bool IsUnioned { get; set; }

        /// <summary>
        /// The unioned table ids are held as one string, as in OrderCancelResponse.
        /// </summary>
        public string UnionedTablesIdList { get; set; }

        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }

        public OrderStatus Status { get; set; }
    }
}
