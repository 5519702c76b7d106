/*
 * Declares order-level data for kitchen use: table, hall, number, creating and operating worker
 * names, order type and comment. Its items are typed as IAmOrderItem, so each one carries its own
 * kitchen fields.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IOrderKitchenData
    {
        string Comment { get; set; }
        /// <summary>
        /// Nullable, so an order need not point to a table model.
        /// </summary>
        int? TableModelId { get; set; }
        string TableTitle { get; set; }
        string HallTitle { get; set; }
        DateTime CreatedAt { get; set; }
        string OrderNumber { get; set; }
        string CreatedOrderWorkerName { get; set; }
        string OperatedWokrerName { get; set; }
        OrderType OrderType { get; set; }
        IEnumerable<IAmOrderItem> OrderItems { get; set; }
    }
}
