/*
 * Shapes a detailed read view of an order that lists both its current and its removed items.
 * OrderWithRemovedOrderItemDto holds order totals, discount and delivery values, customer and
 * table data, flags, payments and an optional service. Each OrderItemDto nests a ProductItemDto
 * and its modifiers. When the line was moved from another order, it also nests a
 * GetOrderItemFromAnoterOrder record. GetOrderServiceDto breaks a service into priced intervals.
 * OrderItemDto exposes GetLabels and a computed FromAnotherOrderId, which Newtonsoft.Json skips
 * when serializing.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Uses the same OrderItemDto shape for OrderItems and RemovedOrderItems, so a consumer tells
    /// the two kinds apart only by which collection holds an item.
    /// </summary>
    public class OrderWithRemovedOrderItemDto
    {
        public int OrderId { get; set; }
        public decimal Total { get; set; }
        public decimal TotalDiscount { get; set; }
        /// <summary>
        /// PayedTotal and Change are stored as given. Nothing here derives one from the other or
        /// from Total.
        /// </summary>
        public decimal PayedTotal { get; set; }
        public decimal Change { get; set; }
        public decimal ServicePercentage { get; set; }
        public DateTime Created { get; set; }
        public int? TableModelId { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal LoyaltyDiscount { get; set; }
        public string Comment { get; set; }
        public string OrderNumber { get; set; }
        public int GuestCount { get; set; }
        public int ArticulId { get; set; }
        public int FoodPointId { get; set; }
        public bool SendedToTax { get; set; }
        public decimal DeliverPrice { get; set; }
        public bool IncludeDeliverPrice { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public bool ToTheDoor { get; set; }
        public int? CustomerId { get; set; }
        public int? ProductGroupId { get; set; }
        public int? WorkerShiftId { get; set; }
        public string TableTitle { get; set; }
        public bool Printed { get; set; }
        public bool IsOnlineOrder { get; set; }
        public bool IsKiosk { get; set; }
        public bool Restored { get; set; }
        public bool IsYandexOrder { get; set; }
        public bool AppropriateShiftClosed { get; set; }
        public bool IsSplitted { get; set; }
        public bool IsUnioned { get; set; }
        public string WorkerNameCreatedOrder { get; set; }
        public string WaiterName { get; set; }
        /// <summary>
        /// WaiterId is a plain int, while TableModelId, CustomerId and similar ids are nullable, so
        /// an omitted waiter stays 0 rather than null.
        /// </summary>
        public int WaiterId { get; set; }
        public int? CustomerAddressId { get; set; }
        public GetCustomerOrderDto Customer { get; set; }
        public GetCustomerAddressOrderDto CustomerAddressData { get; set; }
        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
        public IEnumerable<OrderItemDto> OrderItems { get; set; }
        public IEnumerable<OrderItemDto> RemovedOrderItems { get; set; }
        public OrderType OrderType { get; set; }
        public GetDeliveryAggregatorDetailDto DeliveryAggregatorDetail { get; set; }
        public IEnumerable<PaymentOrderDto> Payments { get; set; }
        public IEnumerable<PreOrderPrePaymentGetDto> PreOrderPayments { get; set; }
        public GetOrderServiceDto Service { get; set; }
    }

    /// <summary>
    /// Describes one order line as read back, including who added it, its product details, its
    /// modifiers and, if it was moved, where it came from.
    /// </summary>
    public class OrderItemDto
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public bool UseInServicePercentage { get; set; }
        public bool IsTakeAway { get; set; }
        public int OrderId { get; set; }
        public decimal Price { get; set; }
        public decimal Count { get; set; }
        public decimal Total { get; set; }
        public int GroupNumber { get; set; }
        public int? WorkerId { get; set; }
        public string WorkerName { get; set; }
        public int ProductId { get; set; }
        public int GuestIdentity { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// Unlike the nullable RowVersion in OrderitemDto, this one is a non-nullable uint and
        /// reads 0 when not set.
        /// </summary>
        public uint RowVersion { get; set; }
        public string[] Labels { get; set; }
        public string Comment { get; set; }
        public ProductItemDto ProductItemDto { get; set; }
        public GetOrderItemFromAnoterOrder FromAnotherOrderItem { get; set; }
        public IEnumerable<OrderItemModifierDto> Modifiers { get; set; }
        public int ModifierHash { get; set; }

        /// <summary>
        /// Resolves labels the same way as OrderitemDto.GetLabels. A non-null Labels wins, even
        /// when empty. Otherwise Label is split on spaces with empty parts removed, so "a b" yields
        /// two labels and a blank Label yields an empty array.
        /// </summary>
        public string[] GetLabels()
        {
            return Labels ?? (string.IsNullOrWhiteSpace(Label) ? Array.Empty<string>() : Label.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Marked JsonIgnore, so Newtonsoft.Json does not write it. It has no setter and is
        /// recomputed from FromAnotherOrderItem on every read.
        /// </summary>
        [JsonIgnore]
        public int FromAnotherOrderId {
            get
            {
                // Returns 0 when no source record is attached, so a result of 0 means no source
                // order rather than a real order id.
                if (FromAnotherOrderItem == null)
                {
                    return 0;
                }

                return FromAnotherOrderItem.OrderId;
            }
        }
    }

    /// <summary>
    /// Snapshot of the product attached to an order line: title, price, identifiers and codes, and
    /// flags such as combo, label use and catch weight.
    /// </summary>
    public class ProductItemDto
    {
        public string Title { get; set; }
        public decimal Price { get; set; }
        public int ArticulId { get; set; }
        public int Id { get; set; }
        public bool UseInServicePercentage { get; set; }
        public bool UseLabel { get; set; }
        public bool IsCombo { get; set; }
        public string Icps { get; set; }
        public string PackageCode { get; set; }
        public string PackageCodeRu { get; set; }
        public string PackageCodeUz { get; set; }
        public string BarCode { get; set; }
        public bool IsCatchWeight { get; set; }
        public OwnerType OwnerType { get; set; }
    }

    /// <summary>
    /// Describes a service attached to an order. TimeLimit and MinimumDuration are nullable and
    /// stay null when unset, and Intervals lists its priced periods.
    /// </summary>
    public class GetOrderServiceDto
    {
        public DateTime StartedAt { get; set; }
        public int Id { get; set; }
        public int ServiceId { get; set; }
        public string ServiceTitle { get; set; }
        public TimeSpan? TimeLimit { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public bool IsStarted { get; set; }
        public bool IsCanceled { get; set; }
        /// <summary>
        /// The property name keeps its spelling as it stands. Renaming it would change the member
        /// name that serializers read and write.
        /// </summary>
        public bool UseServicePercengate { get; set; }
        public decimal ServicePercentage { get; set; }

        public IEnumerable<GetOrderServiceItemIntervalDto> Intervals { get; set; }
    }

    /// <summary>
    /// One priced period of a service. CompletedAt is nullable, so an interval may have no end
    /// time. Mofication, named as it stands, holds an optional entry with its own title, price and
    /// tariff.
    /// </summary>
    public class GetOrderServiceItemIntervalDto
    {
        public int Id { get; set; }
        public decimal Price { get; set; }
        public string TariffTitle { get; set; }
        public int TariffId { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime? CompletedAt { get; set; }
        public GetOrderServiceItemIntervalMofication Mofication { get; set; }
    }

    public class GetOrderServiceItemIntervalMofication
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public int TariffId { get; set; }
    }

    /// <summary>
    /// Records the source of a moved order line: source order id and number, table text and an
    /// optional move time.
    /// </summary>
    public class GetOrderItemFromAnoterOrder
    {
        public int OrderId { get; set; }
        public string OrderNumber { get; set; }
        public string TableInfo { get; set; }
        public DateTime? MovedAt { get; set; }
    }

    public class GetCustomerOrderDto
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// Latitude and Longitude are plain strings, so any numeric parsing, and the culture it uses,
    /// is left to the consumer.
    /// </summary>
    public class GetCustomerAddressOrderDto
    {
        public string Address { get; set; }
        public string AddressComment { get; set; }
        public string FloorNumber { get; set; }
        public string FlatNumber { get; set; }
        public string Entrance { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }

    /// <summary>
    /// This is the only constructor and there is no parameterless one, so code building an instance
    /// must pass all six values. The setters still allow later changes.
    /// </summary>
    public class GetDeliveryAggregatorDetailDto
    {
        public GetDeliveryAggregatorDetailDto(int stage, DeliveryAggregatorType aggregatorType, string commentToDestination, string commentToOrigin, string paymentType, bool productPaid)
        {
            Stage = stage;
            AggregatorType = aggregatorType;
            CommentToDestination = commentToDestination;
            CommentToOrigin = commentToOrigin;
            PaymentType = paymentType;
            ProductPaid = productPaid;
        }

        public int Stage { get; set; }
        public DeliveryAggregatorType AggregatorType { get; set; }
        public string CommentToDestination { get; set; }
        public string CommentToOrigin { get; set; }
        public string PaymentType { get; set; }
        public bool ProductPaid { get; set; }
    }

    /// <summary>
    /// Describes one modifier applied to an order line. ProductModifierGroupId is nullable, and
    /// Amount, Price and FreeAmount are kept as sent with no computation here.
    /// </summary>
    public class OrderItemModifierDto
    {
        public int Id { get; set; }
        public int ModifierId { get; set; }
        public int? ProductModifierGroupId { get; set; }
        public string ModifierName { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal FreeAmount { get; set; }
    }
}
