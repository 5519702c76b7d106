/*
 * Two mutable carriers for an order line. OrderItemCustomRepresenter holds the full line with
 * order, worker, state and optional modifier data. OrderItemKitchenData holds only the fields of
 * the kitchen-facing interface and is not an IAmOrderItem. Each class is filled by its constructor
 * and then exposed through public setters, so consumers can change it later. Clone on either class
 * returns a shallow copy: value fields are duplicated, but reference-typed members such as
 * Modifiers are shared with the source.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Contract.Models.Common;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models.Common
{
    public class OrderItemCustomRepresenter : IAmOrderItem, IOrderItemKitchenData, ICloneable
    {
        /// <summary>
        /// Sets all sixteen properties except Modifiers and IsCombo, which stay null and false.
        /// productTitle and comment are adjacent string parameters, so swapped arguments still
        /// compile.
        /// </summary>
        public OrderItemCustomRepresenter(decimal count,
                                          decimal price,
                                          int productId,
                                          decimal total,
                                          bool isTakeAway,
                                          string productTitle,
                                          string comment,
                                          PrintProductPropertyItem printProductPropertyItem,
                                          DateTime created,
                                          int groupNumber,
                                          int orderId,
                                          int? workerId,
                                          OrderItemState orderItemState,
                                          RemovedOrderItemState removedOrderItemState,
                                          int orderItemId,
                                          int guestIdentity)
        {
            Count = count;
            Price = price;
            ProductId = productId;
            Total = total;
            IsTakeAway = isTakeAway;
            ProductTitle = productTitle;
            ProductPropertyItem = printProductPropertyItem;
            Created = created;
            GroupNumber = groupNumber;
            OrderId = orderId;
            WorkerId = workerId;
            OrderItemState = orderItemState;
            OrderItemId = orderItemId;
            GuestIdentity = guestIdentity;
            Comment = comment;
            RemovedState = removedOrderItemState;
        }

        /// <summary>
        /// Chains to the shorter constructor for the sixteen shared fields, keeping the same
        /// argument order, then adds Modifiers and IsCombo.
        /// </summary>
        public OrderItemCustomRepresenter(decimal count,
                                          decimal price,
                                          int productId,
                                          decimal total,
                                          bool isTakeAway,
                                          string productTitle,
                                          string comment,
                                          PrintProductPropertyItem printProductPropertyItem,
                                          DateTime created,
                                          int groupNumber,
                                          int orderId,
                                          int? workerId,
                                          OrderItemState orderItemState,
                                          RemovedOrderItemState removedOrderItemState,
                                          int orderItemId,
                                          int guestIdentity,
                                          IEnumerable<IModifier> modifiers,
                                          bool isCombo)
            : this(count, price, productId, total, isTakeAway, productTitle, comment, printProductPropertyItem, created,
                groupNumber, orderId, workerId, orderItemState, removedOrderItemState, orderItemId, guestIdentity)
        {
            // The sequence is stored as given, not copied, and null is accepted. If a lazy query
            // is passed, it runs again on every read.
            Modifiers = modifiers;
            IsCombo = isCombo;
        }

        /// <summary>
        /// Null when the shorter constructor was used and nothing has set it since.
        /// </summary>
        public IEnumerable<IModifier> Modifiers
        {
            get;
            set;
        }

        public bool IsCombo
        {
            get;
            set;
        }

        /// <summary>
        /// Kept separately from OrderItemState, and nothing here keeps the two consistent.
        /// </summary>
        public RemovedOrderItemState RemovedState
        {
            get;
            set;
        }

        public OrderItemState OrderItemState
        {
            get;
            set;
        }
        /// <summary>
        /// Id of the order line itself, distinct from ProductId and OrderId.
        /// </summary>
        public int OrderItemId
        {
            get;
            set;
        }

        /// <summary>
        /// Count, Price and Total are stored independently, and Total is not recalculated here. For
        /// example, Count 2 with Price 150 leaves Total at whatever was passed, not 300, so whoever
        /// changes one must update the others.
        /// </summary>
        public decimal Count
        {
            get;
            set;
        }

        public decimal Price
        {
            get;
            set;
        }

        public int ProductId
        {
            get;
            set;
        }

        public decimal Total
        {
            get; 
            set;
        }

        public bool IsTakeAway
        {
            get; 
            set;
        }

        public string ProductTitle
        {
            get; 
            set;
        }

        public PrintProductPropertyItem ProductPropertyItem
        {
            get;
            set;
        }

        public DateTime Created
        {
            get; 
            set;
        }

        public int GroupNumber
        {
            get; 
            set;
        }

        public int OrderId
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike OrderId and OrderItemId.
        /// </summary>
        public int? WorkerId
        {
            get; 
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public int GuestIdentity
        {
            get; 
            set;
        }

        /// <summary>
        /// A shallow MemberwiseClone. Changing scalar properties on the copy leaves the source
        /// untouched, but both objects share the same Modifiers sequence.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Narrower line that carries only the kitchen-interface fields, with no order id, state,
    /// worker or modifier data.
    /// </summary>
    public class OrderItemKitchenData : IOrderItemKitchenData, ICloneable
    {
        /// <summary>
        /// isTakeAway and total come first here, while the fuller class starts with count and
        /// price. total, count and price are all decimals, so a misordered positional call still
        /// compiles.
        /// </summary>
        public OrderItemKitchenData(bool isTakeAway, 
                                    decimal total, 
                                    decimal count,
                                    decimal price,
                                    int productId,
                                    int guestIdentity,
                                    string productTitle,
                                    string comment,
                                    PrintProductPropertyItem printProductPropertyItem)
        {
            IsTakeAway = isTakeAway;
            Total = total;
            Count = count;
            ProductId = productId;
            ProductTitle = productTitle;
            Price = price;
            ProductPropertyItem = printProductPropertyItem;
            GuestIdentity = guestIdentity;
            Comment = comment;
        }

        public bool IsTakeAway
        {
            get;
            set;
        }

        public decimal Total
        {
            get;
            set;
        }

        public decimal Price
        {
            get;
            set;
        }

        public decimal Count
        {
            get;
            set;
        }

        public int ProductId
        {
            get;
            set;
        }

        public int GuestIdentity
        {
            get;
            set;
        }

        public string ProductTitle
        {
            get;
            set;
        }

        public PrintProductPropertyItem ProductPropertyItem
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Shallow copy that behaves like the fuller class's Clone.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
