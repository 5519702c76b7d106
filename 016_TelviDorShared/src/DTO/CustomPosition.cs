/*
 * Holds one order position as plain settable properties that implement IPosition, filled in one
 * pass by a constructor that takes every value. Nothing is computed: Total is stored as given, not
 * derived from Count and Price, so a caller that changes Count or Price must also update Total.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class CustomPosition : IPosition
    {
        /// <summary>
        /// Each parameter maps onto the property of the same name, and canbeDiscounted fills
        /// CanBeDiscounted. The arguments are positional and several share a type (the decimals
        /// count, price and total; the int ids), so swapping two of them still compiles.
        /// </summary>
        public CustomPosition(
            decimal count,
            decimal price,
            int productId,
            decimal total,
            bool isTakeAway,
            string productTitle,
            string[] labels,
            DateTime createdAt,
            int groupNumber,
            int orderId,
            int? workerId,
            int orderItemId,
            bool useInServicePercentage,
            bool useLabel,
            string icps,
            string barCode,
            string packageCode,
            OwnerType ownerType,
            bool canbeDiscounted)
        {
            Count = count;
            Price = price;
            ProductId = productId;
            Total = total;
            IsTakeAway = isTakeAway;
            ProductTitle = productTitle;
            // A null labels argument becomes an empty array, so Labels is non-null right after
            // construction; the setter can still assign null later.
            Labels = labels ?? Array.Empty<string>();
            CreatedAt = createdAt;
            GroupNumber = groupNumber;
            OrderId = orderId;
            WorkerId = workerId;
            OrderItemId = orderItemId;
            UseInServicePercentage = useInServicePercentage;
            UseLabel = useLabel;
            Icps = icps;
            BarCode = barCode;
            PackageCode = packageCode;
            CanBeDiscounted = canbeDiscounted;
            OwnerType = ownerType;
        }

        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public int ProductId { get; set; }
        public decimal Total { get; set; }
        public bool IsTakeAway { get; set; }
        public string ProductTitle { get; set; }
        public string[] Labels { get; set; }
        public DateTime CreatedAt { get; set; }
        public int GroupNumber { get; set; }
        public int OrderId { get; set; }
        public int? WorkerId { get; set; }
        public int OrderItemId { get; set; }
        public bool UseInServicePercentage { get; set; }
        public bool UseLabel { get; set; }
        public string Icps { get; set; }
        public string BarCode { get; set; }
        public string PackageCode { get; set; }
        public bool CanBeDiscounted { get; set; }
        public OwnerType OwnerType { get; set; }
    }
}
