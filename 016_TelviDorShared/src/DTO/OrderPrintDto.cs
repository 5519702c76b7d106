/*
 * Gathers what an order printout needs: totals, discounts, service charge, delivery, table, fiscal
 * state, payments, and nested item, modifier, service and debt lines. Only line totals are
 * computed. Each OrderItemPrintDto adds its modifiers' ChargedTotal values to Price and multiplies
 * the sum by Count. Each ChargedTotal multiplies Price by
 * ModifierFiscalization.ChargedAmount(Amount, FreeAmount).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// None of these totals is computed: Total, TotalDiscount, ItemTotal, Change and the service
    /// amounts hold whatever the caller sets, and nothing here checks them against OrderItems or
    /// Payments.
    /// </summary>
    public class OrderPrintDto
    {
        public int OrderId { get; set; }

        public decimal Total { get; set; }

        public decimal TotalDiscount { get; set; }

        public decimal ItemTotal { get; set; }

        public decimal Change { get; set; }

        public decimal ServicePercentage { get; set; }

        public decimal ServiceTotal { get; set; }

        public decimal ServiceItemCost { get; set; }

        public DateTime CreatedAt { get; set; }
        
        public DateTime ServerDate { get; set; }

        public DateTime ClosedAt { get; set; }

        public decimal DiscountPercent { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal LoyaltyDiscount { get; set; }

        public string Comment { get; set; }

        public string OrderNumber { get; set; }

        public bool IsFiskal { get; set; }
        
        public bool IsFiskalCanceled { get; set; }

        public decimal DeliveryPrice { get; set; }

        public bool IncludeDeliverPrice { get; set; }
        
        public CustomerAddressPrintDto CustomerAddressPrintDto { get; set; }

        public string CustomerAddress { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public bool ToTheDoor { get; set; }

        public string TableTitle { get; set; }

        public string HallTitle { get; set; }

        public int? TableId { get; set; }

        public Guid? TableSyncId { get; set; }

        public bool IsKiosk { get; set; }

        public string WorkerNameCreatedOrder { get; set; }

        public string WaiterName { get; set; }

        public bool IsExternalPayed { get; set; }

        public bool IsServiceItemCanceled { get; set; }

        public bool UseServicePercentageInServiceItem { get; set; }
        
        public bool IsYandex { get; set; }
        
        public string EatsId { get; set; }
        
        public TimeSpan? MinimumDuration { get; set; }

        public IEnumerable<OrderItemPrintDto> OrderItems { get; set; }

        public IEnumerable<OrderServiceItemPrintDto> ServiceItems { get; set; }

        public DebtPrintDto Debt { get; set; }

        public QrPaymentOrderResponseDto QrPaymentData { get; set; }
        
        public OrderServicePrintDto OrderServicePrintDto { get; set; }

        public OrderType OrderType { get; set; }

        public IEnumerable<PaymentOrderDto> Payments { get; set; }

        public IEnumerable<PreOrderPrePaymentGetDto> PreOrderPayments { get; set; }

        public FiskalDto FiskalData { get; set; }
    }

    /// <summary>
    /// One printed order line. Only Price, Count and Modifiers feed Total; ModifierHash and
    /// ProductItemDto are carried along but are not used by any computed member.
    /// </summary>
    public class OrderItemPrintDto : IAmOrderItemEx
    {
        public int Id { get; set; }

        public bool IsTakeAway { get; set; }

        public int OrderId { get; set; }

        public decimal Price { get; set; }

        public decimal Count { get; set; }

        public int ProductId { get; set; }

        public int ModifierHash { get; set; }

        public string[] Labels { get; set; }

        public ProductItemDto ProductItemDto { get; set;}

        /// <summary>
        /// Modifier charges apply per unit of the line: Price 10, Count 2 and modifiers charging 3
        /// in total give (10 + 3) * 2 = 26. The value is recomputed on every read.
        /// </summary>
        public decimal Total => (Price + ModifiersTotal) * Count;

        public bool UseInServicePercentage { get; set; }

        /// <summary>
        /// A null Modifiers list gives zero instead of throwing, and an empty list also gives zero
        /// through Sum.
        /// </summary>
        public decimal ModifiersTotal => Modifiers?.Sum(t => t.ChargedTotal) ?? decimal.Zero;

        /// <summary>
        /// Both checks are needed: a null list fails the first and an empty sequence fails Any.
        /// </summary>
        public bool HasModifiers => Modifiers != null && Modifiers.Any();

        public IEnumerable<ModifierOrderItemPrintDto> Modifiers { get; set; }

        public string[] GetLabels()
        {
            // A null Labels property yields an empty array, so callers can loop without a null
            // check; the property itself stays null.
            return Labels ?? Array.Empty<string>();
        }
    }

    /// <summary>
    /// One modifier on a printed line. ModifiersTotal on OrderItemPrintDto sums ChargedTotal across
    /// these modifiers, so changing Price, Amount or FreeAmount here changes the Total of the line
    /// that owns the modifier.
    /// </summary>
    public class ModifierOrderItemPrintDto
    {
        public int ModifierId { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        public decimal Amount { get; set; }

        public decimal FreeAmount { get; set; }

        public bool HideAmount { get; set; }
        
        public string Icps { get; set; }
        
        public string BarCode { get; set; }
        
        public string PackageCode { get; set; }
        
        public string PackageCodeRu { get; set; }
        
        public string PackageCodeUz { get; set; }
        
        public OwnerType OwnerType { get; set; }

        /// <summary>
        /// За исключением бесплатных
        /// </summary>
        public decimal ChargedTotal => ModifierFiscalization.ChargedAmount(Amount, FreeAmount) * Price;
    }

    /// <summary>
    /// Code set for the order's service charge: Icps, BarCode and three PackageCode variants.
    /// </summary>
    public class OrderServicePrintDto
    {
        public string Icps { get; set; }
        
        public string BarCode { get; set; }
        
        public string PackageCode { get; set; }
        
        public string PackageCodeRu { get; set; }
        
        public string PackageCodeUz { get; set; }
    }
    
    /// <summary>
    /// One service line for printing. TotalHours is a double while Price and Cost are decimals, so
    /// turning hours into money needs an explicit conversion.
    /// </summary>
    public class OrderServiceItemPrintDto
    {
        public int Id { get; set; }

        public decimal Price { get; set; }

        public double TotalHours { get; set; }

        public string TariffTitle { get; set; }

        public int TariffId { get; set; }

        public TariffModificationDto Modification { get; set; }

        public decimal Cost { get; set; }
    }

    /// <summary>
    /// Customer address split into address, comment, floor, flat and entrance strings.
    /// </summary>
    public class CustomerAddressPrintDto
    {
        public string Address { get; set; }

        public string AddressComment { get; set; }

        public string FloorNumber { get; set; }

        public string FlatNumber { get; set; }

        public string Entrance { get; set; }
    }

    /// <summary>
    /// Debt figures for the printout; TotalDebtAmount and DebtAmount are stored separately, and
    /// nothing here relates the two.
    /// </summary>
    public class DebtPrintDto
    {
        public int CustomerId { get; set; }

        public decimal TotalDebtAmount { get; set; }

        public decimal DebtAmount { get; set; }
    }
}
