/*
 * Mutable snapshot of an order header plus its lines, typed against the kitchen-data interface.
 * The parameterless constructor leaves every member at its default: null strings, a null table id,
 * default(DateTime), the enum's default value and null OrderItems. The full constructor sets all
 * ten properties.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models.Common
{
    public class OrderKitchenData : IOrderKitchenData
    {
        /// <summary>
        /// Leaves every property at its default so it can be filled through the public setters.
        /// </summary>
        public OrderKitchenData()
        {
        }

        /// <summary>
        /// tableModelId is nullable, so an order without a table can pass null. amOrderItems is
        /// kept as the same reference, not copied. operatedWokrerName is assigned to
        /// OperatedWokrerName as spelled.
        /// </summary>
        public OrderKitchenData(DateTime createdAt, 
                                string comment, 
                                string orderNumber, 
                                string createdOrderWorkerName, 
                                string operatedWokrerName, 
                                string tableTitle,
                                string hallTitle,
                                int? tableModelId, 
                                OrderType orderType,
                                IEnumerable<IAmOrderItem> amOrderItems)
        {
            Comment = comment;
            TableModelId = tableModelId;
            CreatedAt = createdAt;
            OrderNumber = orderNumber;
            CreatedOrderWorkerName = createdOrderWorkerName;
            OperatedWokrerName = operatedWokrerName;
            OrderType = orderType;
            OrderItems = amOrderItems;
            TableTitle = tableTitle;
            HallTitle = hallTitle;
        }

        public string Comment
        {
            get;
            set;
        }

        public int? TableModelId
        {
            get;
            set;
        }

        public string TableTitle
        {
            get;
            set;
        }

        public string HallTitle
        {
            get;
            set;
        }

        public DateTime CreatedAt
        {
            get;
            set;
        }

        public string OrderNumber
        {
            get;
            set;
        }

        public string CreatedOrderWorkerName
        {
            get;
            set;
        }

        public string OperatedWokrerName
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
        /// Lines are typed as the full order-line interface, not the narrower kitchen one.
        /// </summary>
        public IEnumerable<IAmOrderItem> OrderItems
        {
            get;
            set;
        }
    }
}
