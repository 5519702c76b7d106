/*
 * Shapes the input for creating an order. OrderBaseDto gathers totals, discounts, flags and nested
 * collections of items and payments, and CreateOrderDto inherits it unchanged. OrderitemDto
 * describes each line with its modifiers, and resolves its labels from either the Labels array or
 * the older space-separated Label string. TillaOrderDto and EvnovikLoyaltyDto carry optional
 * loyalty data, and EvnovikLoyaltyDto refuses a null customer code at construction.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO.Modifier;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Adds no members, so it serializes exactly as OrderBaseDto and picks up any field added
    /// there.
    /// </summary>
    public class CreateOrderDto : OrderBaseDto
    {
    }
    /// <summary>
    /// Implements IOrderCreateDto, so code that takes that interface can receive this type or
    /// CreateOrderDto. Nothing here computes Total or checks it against the item, discount or
    /// service values.
    /// </summary>
    public class OrderBaseDto : IOrderCreateDto
    {
        public int OrderId { get; set;}
        public decimal Total { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal ItemTotal { get; set; }
        public decimal ServicePercentage { get; set; }
        public int? WorkerId { get; set; }
        public string CompId { get; set; }
        public int? TableModelId { get; set; }
        public int? WaiterId { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal LoyaltyDiscount { get; set; }
        public string CommentToCheque { get; set; }
        public decimal DeliverPrice { get; set; }
        public bool InstantlyCompleteOrder { get; set; }
        public bool IsDebt { get; set; }
        public bool ToTheDoor { get; set; }
        public string CommentToKitchen { get; set; }
        public OrderType OrderType { get; set; }
        public CustomerOrderDto CustomerOrderDto { get; set; }
        public int? PreOrderId { get; set; }
        /// <summary>
        /// Items and payments are plain enumerables with no default, so they stay null when a
        /// sender omits them.
        /// </summary>
        public IEnumerable<OrderitemDto> OrderItems { get; set; }
        public IEnumerable<PaymentOrderDto> OrderPayments { get; set; }

        public bool IsResultOfSpilt { get; set; }
        public int? OriginalOrderId { get; set; }
        public int? ProductGroupId { get; set; }
        public int GuestCount { get; set; }
        public decimal Change { get; set; }
        public bool DeliveryPriceIncluded { get; set; }
        public string IdempotencyId { get; set; }
        public decimal ServiceItemCost { get; set; }
        public OrderServiceDto Service { get; set; }
        public bool IsQuavono { get; set; }
        public bool SendSms { get; set; }
        public QuavonoCreationDto QuavonoCreation { get; set; }
        public bool SkipStopListChecking { get; set; }
        public DeliveryAggregatorDto DeliveryAggregator { get; set; }
        public TillaOrderDto Tilla { get; set; }
        public EvnovikLoyaltyDto Loyalty { get; set; }
    }


    public class TillaOrderDto
    {
        public string TillaQrData { get; set; }
        public string TillaCustomerCode { get; set; }
        public int TillaPointsToRedeem { get; set; }
    }
    public class EvnovikLoyaltyDto
    {
        /// <summary>
        /// Throws ArgumentNullException when customerCode is null, so no instance can be built
        /// without a code. The public setter can still assign null afterwards.
        /// </summary>
        public EvnovikLoyaltyDto(string customerCode, decimal pointsToRedeem)
        {
            CustomerCode = customerCode ?? throw new ArgumentNullException(nameof(customerCode));
            PointsToRedeem = pointsToRedeem;
        }
        public string CustomerCode { get; set; }
        public decimal PointsToRedeem { get; set; }
    }
    public class OrderitemDto
    {
        public int OrderItemId { get; set; }
        public int? WorkerId { get; set; }
        public int GroupNumber { get; set; }
        public decimal Count { get; set; }
        public int ProductId { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal WorkerPercent { get; set; }
        public bool UseInServicePercentage { get; set; }
        public int OrderId { get; set; }
        public int GuestIdentity { get; set; }
        public bool IsTakeAway { get; set; }
        /// <summary>
        /// Kept for older senders: GetLabels still reads it whenever Labels is null.
        /// </summary>
        [Obsolete("Используйте версию массива")]
        public string Label { get; set; }
        public uint? RowVersion { get; set; }
        public string[] Labels { get; set; }
        public string Comment { get; set; }
        public IEnumerable<OrderItemModifierInputDto> Modifiers { get; set; }
        /// <summary>
        /// Prefers Labels whenever it is non-null, even when empty. Otherwise it splits Label on
        /// spaces and drops empty parts, so "hot  spicy " gives ["hot","spicy"]. A null or blank
        /// Label gives an empty array, never null.
        /// </summary>
        public string[] GetLabels()
        {
            return Labels ?? (string.IsNullOrWhiteSpace(Label) ? Array.Empty<string>() : Label.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
