/*
 * Settable transfer shape of an order for synchronization. It carries header fields, a version
 * number, optional customer, delivery and extra info, item lines, payments and an external payment
 * record.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationOrderDto
    {
        public int Id
        {
            get;
            set;
        }

        public string EatsId
        {
            get; 
            set;
        }

        public string Comment
        {
            get; 
            set;
        }

        public string ExternalName
        {
            get; 
            set;
        }

        /// <summary>
        /// A plain int; nothing here increments or compares it.
        /// </summary>
        public int Version
        {
            get;
            set;
        }

        public OrderType OrderType
        {
            get;
            set;
        }

        /// <summary>
        /// A nullable Guid, unlike the int table ids elsewhere in these models.
        /// </summary>
        public Guid? TableId
        {
            get;
            set;
        }

        public decimal ServicePercentage
        {
            get;
            set;
        }

        /// <summary>
        /// Also present as IncludeDeliveryPrice inside DeliveryInfo, and the two members are
        /// independent.
        /// </summary>
        public bool DeliveryPriceIncluded
        {
            get;
            set;
        }

        public SynchronizationCustomerInfo CustomerInfo
        {
            get;
            set;
        }

        public SynchronizationDeliveryInfo DeliveryInfo
        {
            get;
            set;
        }

        public SynchronizationExtraInfo ExtraInfo
        {
            get;
            set;
        }

        public IEnumerable<SynchronizationOrderItemDto> Items
        {
            get;
            set;
        }

        public IEnumerable<SynchronizationOrderPaymentDto> Payments
        {
            get;
            set;
        }

        public OrderQuavonoDto QuavonoDto
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One order line. UseInServicePercentage is a per-line flag, and no service amount is computed
    /// in this type.
    /// </summary>
    public class SynchronizationOrderItemDto
    {
        public int Id
        {
            get;
            set;
        }

        public int ProductId
        {
            get;
            set;
        }

        public decimal Quantity
        {
            get;
            set;
        }

        public decimal Price
        {
            get;
            set;
        }

        public bool UseInServicePercentage
        {
            get;
            set;
        }
    }
}
