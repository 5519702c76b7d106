/*
 * Carries a full order for synchronization: totals and discounts, workers and shift, customer and
 * address, table, delivery data, items, payments, removed items, a service item, debt and cancel
 * data. Only OrderDto has a route; OrderCustomerDto, OrderAddressDto, DebtInfoDto, OrderItemDto
 * and OrderComboItemDto travel nested inside it. All money values are decimals, and nothing here
 * derives one total from another, so senders must supply consistent figures.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderDto : IDto
    {
        public string Url => "SynchronizationOrder";

        public int Id { get; set; }

        public int ArticulId { get; set; }

        /// <summary>
        /// Nullable, so an order may be sent with no online order link.
        /// </summary>
        public int? OnlineOrderId { get; set; }

        public decimal Total { get; set; }

        public decimal TotalDiscount { get; set; }

        public decimal ItemTotal { get; set; }

        public decimal ServicePercentage { get; set; }

        public decimal LoyaltyDiscount { get; set; }

        public int? WorkerCreatedId { get; set; }

        public int? WorkerClosedId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? ClosedAt { get; set; }

        public int? CourierId { get; set; }

        public DateTime? DeliverStartedAt { get; set; }

        public DateTime? DeliverEndedAt { get; set; }

        public OrderCustomerDto Customer { get; set; }

        public OrderAddressDto Address { get; set; }

        /// <summary>
        /// The table is referenced two ways, by int model id and by Guid SyncId. Both are optional,
        /// and nothing here requires them to agree.
        /// </summary>
        public int? TableModelId { get; set; }

        public Guid? TableSyncId { get; set; }

        public int? WorkerShiftId { get; set; }

        public int? ProductGroupId { get; set; }

        public int? WaiterId { get; set; }

        public decimal WaiterPercent { get; set; }

        public decimal WorkerCreatedPercent { get; set; }

        public decimal WorkerClosedPercent { get; set; }

        public decimal DiscountPercent { get; set; }

        public decimal DiscountAmount { get; set; }

        public string OrderNumber { get; set; }

        public bool SendedToTax { get; set; }

        public bool IsCanceled { get; set; }

        public bool DeliveryPriceIncluded { get; set; }

        public bool DeliverOrderPayed { get; set; }

        public decimal DeliverPrice { get; set; }

        public decimal Change { get; set; }

        /// <summary>
        /// OrderType comes from TelviDor.Domain.Entities, while Status is a free string with no
        /// enum check.
        /// </summary>
        public OrderType OrderType { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// A nested OrderServiceItemDto, which also defines its own route and carries its own
        /// OrderId.
        /// </summary>
        public OrderServiceItemDto ServiceItem { get; set; }

        /// <summary>
        /// OrderItems is an ICollection while the other lists are IEnumerable, so its type allows
        /// adding items. Any of these lists may be null.
        /// </summary>
        public ICollection<OrderItemDto> OrderItems { get; set; }

        public IEnumerable<OrderPaymentDto> OrderPayments { get; set; }

        public IEnumerable<RemovedOrderItemDto> RemovedItems { get; set; }

        public bool HasService { get; set; }

        public decimal ServiceItemCost { get; set; }

        /// <summary>
        /// Optional inline debt details. OrderDebtDto is the separate routed form of a debt.
        /// </summary>
        public DebtInfoDto DebtData { get; set; }

        public bool IsUnioned { get; set; }

        /// <summary>
        /// Stored as one string rather than a list of ids, so nothing here checks its contents.
        /// </summary>
        public string UnionedTablesIdList { get; set; }

        /// <summary>
        /// StockVersion and AppliedVersion are plain ints, with no rule here relating them.
        /// </summary>
        public int StockVersion { get; set; }

        public int AppliedVersion { get; set; }

        /// <summary>
        /// Refers to a cancel reason by SyncId. IsCanceled is a separate flag, and this type does
        /// not tie the two together.
        /// </summary>
        public CancelReasonOrderDto CancelReason { get; set; }
        /// <summary>
        /// Terminal tokens are carried on both the order and each OrderItemDto.
        /// </summary>
        public string CreatedTerminalToken { get; set; }
        public string LastUpdatedTerminalToken { get; set; }
    }

    public class OrderCustomerDto
    {
        public string Name { get; set; }

        public string PhoneNumber { get; set; }
    }

    public class OrderAddressDto
    {
        public string Address { get; set; }

        public string Entrance { get; set; }

        public string AddressComment { get; set; }

        public string FloorNumber { get; set; }

        public string FlatNumber { get; set; }

        public string Lat { get; set; }

        public string Long { get; set; }
    }

    /// <summary>
    /// Debt data without an id or route, unlike OrderDebtDto.
    /// </summary>
    public class DebtInfoDto
    {
        public decimal DebtAmount { get; set; }

        public string Comment { get; set; }

        public DateTime? DueDate { get; set; }
    }

    /// <summary>
    /// One line of an order. OrderId links back to the parent even though the line is already
    /// nested in OrderItems.
    /// </summary>
    public class OrderItemDto
    {
        public int Id { get; set; }

        public int OrderId { get; set; }

        public int ProductId { get; set; }

        public decimal Price { get; set; }

        public decimal Count { get; set; }

        public decimal Total { get; set; }

        public int GuestIdentity { get; set; }

        public int? WorkerId { get; set; }

        public DateTime CreatedAt { get; set; }

        public int ArticulId { get; set; }

        public decimal WorkerPercent { get; set; }

        public bool UseInServicePercentage { get; set; }

        public bool IsTakeAway { get; set; }

        /// <summary>
        /// Both a single Label and a Labels array exist, and nothing here keeps them consistent.
        /// </summary>
        public string Label { get; set; }

        public string[] Labels { get; set; }

        public decimal SelfPrice { get; set; }

        /// <summary>
        /// MovedFromOrderAt and FromOrderId are separate nullable fields about a move from another
        /// order.
        /// </summary>
        public DateTime? MovedFromOrderAt { get; set; }

        public int? FromOrderId { get; set; }

        /// <summary>
        /// IsCombo is a separate flag that is not checked against ComboItems, which lists product
        /// ids with decimal quantities.
        /// </summary>
        public bool IsCombo { get; set; }

        public IEnumerable<OrderComboItemDto> ComboItems { get; set; }

        public string CreatedTerminalToken { get; set; }
        public string LastUpdatedTerminalToken { get; set; }
    }

    public class OrderComboItemDto
    {
        public int ProductId { get; set; }

        public decimal Qty { get; set; }
    }
}
