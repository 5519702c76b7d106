/*
 * Declares the contract for one line of an order. It extends the kitchen data with order, worker,
 * state, removal state and group fields plus modifiers, and requires ICloneable both directly and
 * through its base.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IAmOrderItem : IOrderItemKitchenData, ICloneable
    {
        int OrderId { get; set; }
        DateTime Created { get; set; }
        /// <summary>
        /// Nullable, so an item may carry no worker id.
        /// </summary>
        int? WorkerId { get; set; }
        OrderItemState OrderItemState { get; set; }
        RemovedOrderItemState RemovedState { get; set; }
        int OrderItemId { get; set; }
        int GroupNumber { get; set; }
        IEnumerable<IModifier> Modifiers { get; set; }
    }
}
