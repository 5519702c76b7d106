/*
 * Report shapes describing one order in full: the order with its staff, customer, delivery,
 * totals, discounts, service, payments, debt, prepayments, fiscal sale, return and table-union
 * data. Nested types cover item lines and their modifiers, timed service intervals, terminals,
 * debt with its payments, and the service item. All of them are plain data except HavePrePayments,
 * which is computed. Non-nullable DateTime fields such as Closed, DeliverStart and DeliverEnd hold
 * DateTime.MinValue when never set, so an unset value reads as that date rather than as null.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.Models
{
    /// <summary>
    /// OrderType and IsCallCenter satisfy IHaveOrderTypeAndCallCenter.
    /// </summary>
    public class ReportOrderDetailDto : IHaveOrderTypeAndCallCenter
    {
        public int Id { get; set; }
        public Guid? SyncId { get; set; }
        public bool Restored { get; set; }
        public string ExternalName { get; set; }
        public string ExternalOrderId { get; set; }
        public decimal WaiterPercent { get; set; }
        public decimal WorkerCreatedPercent { get; set; }
        public decimal WorkerClosedPercent { get; set; }
        public string CourierName { get; set; }

        public string CustomerName { get; set; }

        public DateTime DeliverStart { get; set; }
        public DateTime DeliverEnd { get; set; }
        public bool DeliveryPriceIncluded { get; set; }

        /// <summary>
        /// VCRSale, Debt, ServiceItem, CancelReason and ReturnDto are nullable, so every reader
        /// must allow for them being absent.
        /// </summary>
        public OrderVCRSaleReportDto? VCRSale { get; set; }

        public OrderDebtReportDto? Debt { get; set; }
        public OrderServiceItemReportDto? ServiceItem { get; set; }

        /// <summary>
        /// These share names with the figures ModelExtensions.Recalculate returns in TotalDto;
        /// there a non-zero DiscountPercent replaces DiscountAmount, and TotalDiscount holds
        /// whichever of the two was applied.
        /// </summary>
        public decimal Total { get; set; }
        public decimal ItemTotal { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal LoyaltyDiscount { get; set; }

        public string CustomerPhoneNumber { get; set; }
        public string CustomerAddress { get; set; }

        public string OrderNumber { get; set; }
        public string WaiterName { get; set; }
        public string Table { get; set; }
        public string Hall { get; set; }

        /// <summary>
        /// In Recalculate, ServiceTotal is the percentage charge alone, and the service item's own
        /// cost is returned separately as ServiceCost.
        /// </summary>
        public decimal ServiceTotal { get; set; }
        public decimal ServiceItemCost { get; set; }
        public decimal ServicePercentage { get; set; }

        public string CompId { get; set; }

        public decimal Change { get; set; }
        public string CreatedWorkerFIO { get; set; }
        public string ClosedWorkerFIO { get; set; }

        public bool Canceled { get; set; }
        public CancelReasonInOrderDto? CancelReason { get; set; }

        public DateTime Created { get; set; }
        public DateTime Closed { get; set; }
        public bool IsCallCenter { get; set; }
        public bool IsFiskal { get; set; }
        public OrderType OrderType { get; set; }
        public decimal DeliverPrice { get; set; }
        public bool HasDebt { get; set; }
        public bool PreOrder { get; set; }
        public decimal DebtAmount { get; set; }
        public decimal PayedDebtAmount { get; set; }

        public int? WorkerShiftId { get; set; }

        public bool UsedOtherMenu { get; set; }
        public string? OtherMenuName { get; set; }

        public string? Comment { get; set; }
        public bool HasService { get; set; }

        public OrderDetailOrderReturnDto? ReturnDto { get; set; }
        public string ServiceTitle { get; set; }
        public int ServiceItemId { get; set; }

        public bool IsServiceItemCanceled { get; set; }
        public int GuestCount { get; set; }

        public OrderTerminalDto CreatedFromTerminal { get; set; }
        public OrderTerminalDto LastUpdatedFromTerminal { get; set; }

        /// <summary>
        /// Collection properties start as null until assigned; only DebtPayments and
        /// PreOrderPrePayments are marked nullable.
        /// </summary>
        public IEnumerable<OrderItemReportDto> OrderItems { get; set; }
        public IEnumerable<PaymentAmountAndType> Payments { get; set; }
        public IEnumerable<PaymentAmountAndType>? DebtPayments { get; set; }
        public IEnumerable<PreOrderPrePaymentGetDto>? PreOrderPrePayments { get; set; }
        public IEnumerable<ServiceItemIntervalDto> Intervals { get; set; }
        public NoorReportDto Noor { get; set; }

        /// <summary>
        /// False for both a null and an empty prepayment list; Json.NET writes this read-only value
        /// but skips it when reading.
        /// </summary>
        public bool HavePrePayments => PreOrderPrePayments != null && PreOrderPrePayments.Any();
        public bool IsUnioned { get; set; }

        public IEnumerable<string>? UnionedTablesTitle { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of Json.NET output and input, while UnionedTablesTitle is
        /// serialized.
        /// </summary>
        [JsonIgnore]
        public string? UnionedTablesIdJson { get; set; }
    }


    public class OrderItemReportDto
    {
        public int Id { get; set; }
        public int GuestIdentity { get; set; }
        public decimal SelfPrice { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public string WorkerFIO { get; set; }
        public bool IsRemoved { get; set; }
        /// <summary>
        /// Recalculate charges service on a line only when it uses service percentage and is not
        /// take-away; IsTakeAway and UsedInServicePercentage carry that same pair of flags.
        /// </summary>
        public bool IsTakeAway { get; set; }
        public bool UsedInServicePercentage { get; set; }
        public DateTime Created { get; set; }
        public CancelReasonInOrderDto? CancelReason { get; set; }
        public GetOrderItemFromAnoterOrder OrderItemFromAnoterOrder { get; set; }
        public OrderTerminalDto CreatedFromTerminal { get; set; }
        public OrderTerminalDto LastUpdatedFromTerminal { get; set; }

        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
    }

    public class OrderItemModifierReportDto
    {
        public int ModifierId { get; set; }
        public string Title { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
    }

    public class ServiceItemIntervalDto
    {
        public int Id { get; set; }
        public DateTime StartedAt { get; set; }
        /// <summary>
        /// CompletedAt is nullable; ElapsedTime is a stored value, not computed here from StartedAt
        /// and CompletedAt.
        /// </summary>
        public DateTime? CompletedAt { get; set; }
        public decimal Cost { get; set; }
        public decimal Price { get; set; }
        public decimal ModificationPrice { get; set; }
        public string? ModificationTitle { get; set; }
        public TimeSpan ElapsedTime { get; set; }

        public int TariffId { get; set; }
        public string TariffTitle { get; set; }

        public bool IsCanceled { get; set; }
        public string? CanceledWorkerName { get; set; }
        public DateTime? CanceledAt { get; set; }
    }

    public class OrderTerminalDto
    {
        public string TerminalName { get; set; }
        public string TerminalShortName { get; set; }
        public OSFamily OSFamily { get; set; }
        public string OSVersion { get; set; }
        public string DeviceName { get; set; }
    }

    public class OrderDetailOrderReturnDto
    {
        public int Id { get; set; }
        public decimal ReturnAmount { get; set; }
    }

    public class NoorReportDto
    {
        public NoorStage Stage { get; set; }
        /// <summary>
        /// default! sets these to null while silencing nullable warnings, so they stay null until
        /// assigned despite their non-nullable type.
        /// </summary>
        public string NoorOrderId { get; set; } = default!;
        public string NoorDisplayId { get; set; } = default!;
    }
    public class OrderVCRSaleReportDto
    {
        public string FiscalSign { get; set; }
        public string TerminalId { get; set; }
        /// <summary>
        /// This property is a string named DateTime, so inside this class an expression such as
        /// DateTime.Now binds to it instead of System.DateTime.
        /// </summary>
        public string DateTime { get; set; }
        public string QrPath { get; set; }
        public string? QrCodeURL { get; set; }
        public string RecipeNumber { get; set; }
    }

    public class OrderDebtReportDto
    {
        public decimal Amount { get; set; }

        public DateTime Created { get; set; }

        public DateTime? DueDate { get; set; }

        public bool FullyPaid { get; set; }

        public string Comment { get; set; }

        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string WorkerName { get; set; }
        public IEnumerable<OrderDebtPaymentReportDto> Payments { get; set; }
    }

    public class OrderDebtPaymentReportDto
    {
        public DateTime Created { get; set; }

        public string PaymentMethodTitle { get; set; }

        public string WorkerName { get; set; }

        public decimal Amount { get; set; }
    }

    public class OrderServiceItemReportDto
    {
        public decimal Cost { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        /// <summary>
        /// TimeLimit and MinimumDuration are nullable, so a service item may have neither.
        /// </summary>
        public TimeSpan? TimeLimit { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public DateTime CreatedAt { get; set; }
        public string? WorkerStartedName { get; set; }
        public string? WorkerStoppedName { get; set; }
        public bool UseServicePercentage { get; set; }
    }
}
