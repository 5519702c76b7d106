/*
 * Order entity that holds an order's money totals, worker percentages, table, delivery,
 * cancellation and sync data, and moves the order through its lifecycle. Complete stamps the
 * closing worker and time, increments StockVersion and marks the order Completed. Cancel builds on
 * Complete and then replaces the status with Canceled. Restore reverses both: it reopens the order
 * as Cooking and resets Closed to DateTime.MinValue, the sentinel IsClosed reads. StockVersion
 * goes up on every one of these transitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.Loyalty;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities;

public class Order : BaseEntity, INeedSync, ISyncable, IArticul, ITrackTerminal
{
  /// <summary>
  /// Every money field uses decimal(16, 5): up to 11 digits before the point and 5 after.
  /// </summary>
  [Column(TypeName = "decimal(16, 5)")]
  public decimal ItemTotal { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal TotalDiscount { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal LoyaltyDiscount { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal VATTotal { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal Total { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal Change { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal Cashback { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal ServiceItemCost { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal ServicePercentage { get; set; }

  public int? WaiterId { get; set; }
  public Worker Waiter { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal WaiterPercent { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal WorkerCreatedPercent { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal WorkerClosedPercent { get; set; }

  public int? WorkerCreateId { get; set; }
  public int? WorkerCloseId { get; set; }
  public string CompId { get; set; }
  public DateTime Created { get; set; }
  public DateTime Closed { get; set; }

  public int? CourierId { get; set; }
  public DateTime DeliverStart {get; set; }
  public DateTime DeliverEnd { get; set; }
  public int? CustomerId { get; set; }
  public int? TableModelId { get; set; }
  public bool AwaitingEmptyTable { get; set; }
  public int? CustomerAddressId { get; set; }

  [Obsolete]
  public int? ShiftId { get; set; }

  public int? WorkerShiftId { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal DiscountPercent { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal DiscountAmount { get; set; }

  public string ExternalOrderId { get; set; }
  public string Comment { get; set; }
  public bool ChequePrinted { get; set; }
  public string OrderNumber { get; set; }
  public bool IsOrderReady { get; set; }
  public int GuestCount { get; set; }
  public int ArticulId { get; set; }

  public int? OnlineOrderId { get; set; }
  public int FoodPointId { get; set; }
  public OrderStatus OrderStatus { get; set; }
  public bool SendedToTax { get; set; }
  public bool IsCanceled { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal DeliverPrice { get; set; }

  public bool DeliveryPriceIncluded { get; set; }
  public bool RestoredForOrderNumber { get; set; }
  public bool ToTheDoor { get; set; }
  public int? ProductGroupId { get; set; }
  public ProductGroup ProductGroup { get; set; }
  public bool NeedSync { get; set; }
  public bool Restored { get; set; }
  public string IdempotencyId { get; set; }
  public int? ParentOrderId { get; set; }
  public bool HasService { get; set; }

  /// <summary>
  /// Maps to PostgreSQL's xmin system column, whose value changes whenever the row is rewritten.
  /// </summary>
  [Column("xmin", TypeName = "xid")]
  public long Version { get; set; }
  public int? CreatedTerminalId { get; set; }
  public Terminal CreatedTerminal { get; set; }
  public int? LastUpdatedTerminalId { get; set; }
  public Terminal LastUpdatedTerminal { get; set; }
  public bool IsUnioned { get; set; }
  public string UnionedTablesIdList { get; set; }
  /// <summary>
  /// Complete and Restore each increment this, and Cancel increments it through Complete, so every
  /// close, cancel or restore produces a new value.
  /// </summary>
  public int StockVersion { get; set; }
  public int LastAppliedVersion { get; set; }
  public int? UnionedMainOrderId { get; set; }

  public int? CancelReasonId { get; set; }
  public CancelReason CancelReason { get; set; }
  public bool ShouldWriteOffStock { get; set; }
  public string CancelComment { get; set; }

  public ExternalOrderType ExternalOrder { get; set; }
  public string ExternalName { get; set; }
  public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
  public bool HasExternalPayment { get; set; }

  public OrderDebt OrderDebt { get; set; }

  // Navigation properties
  public OrderType OrderType { get; set; }
  public TableModel TableModel { get; set; }
  public ICollection<OrderPayment> OrderPayments { get; set; }
  public Shift Shift { get; set; }
  public WorkerShift WorkerShift { get; set; }
  public Customer Customer { get; set; }
  public CustomerAddress CustomerAddress { get; set; }
  public Worker Courier { get; set; }
  public QuavonoOrder QuavonoOrder { get; set; }
  public QRPaymentOrder QRPaymentOrder { get; set; }
  public ICollection<LoyaltyRedemption> LoyaltyRedemptions { get; set; }
  public PreOrder PreOrder { get; set; }
  public YandexOrderDetail YandexDetail { get; set; }
  public OrderVCRSale VCRSale { get; set; }


  public List<OrderItem> OrderItems { get; set; }
  public ICollection<OrderItem> FromAnotherOrderOrderItems { get; set; }
  public ICollection<RemovedOrderItem> RemovedOrderItems { get; set; }
  public ICollection<OrderComment> OrderComments { get; set; }
  public ICollection<SmsLog> SmsLogs { get; set; }
  public OrderServiceItem ServiceItem { get; set; }
  public DeliveryDetail DeliveryDetail { get; set; }


  /// <summary>
  /// Each newly constructed instance gets a fresh Guid unless the value is set afterwards.
  /// </summary>
  public Guid? SyncId { get; set; } = Guid.NewGuid();
  /// <summary>
  /// A null workerId still overwrites WorkerCloseId with null. Closed takes local time from
  /// DateTime.Now. Each call increments StockVersion, so calling it twice raises the count by two.
  /// </summary>
  public void Complete(int? workerId = null)
  {
    WorkerCloseId = workerId;
    Closed = DateTime.Now;
    StockVersion++;
    OrderStatus = OrderStatus.Completed;
  }

  /// <summary>
  /// Complete must run first: it sets Closed, WorkerCloseId and StockVersion, and the next line
  /// replaces its Completed status with Canceled. Reversing the order would leave the order
  /// Completed. Null reasonId or comment clears any earlier values.
  /// </summary>
  public void Cancel(int? workerId = null, int? reasonId = null, string? comment = null, bool withWriteoff = false)
  {
    Complete(workerId);
    OrderStatus = OrderStatus.Canceled;
    IsCanceled = true;
    CancelReasonId = reasonId;
    CancelComment = comment;
    ShouldWriteOffStock = withWriteoff;
  }

  /// <summary>
  /// Resetting Closed to DateTime.MinValue makes IsClosed return false again. Restored is set to
  /// true and all cancel fields are cleared. WorkerCloseId keeps whatever Complete stored.
  /// </summary>
  public void Restore()
  {
    OrderStatus = OrderStatus.Cooking;
    Closed = DateTime.MinValue;
    StockVersion++;
    IsCanceled = false;
    Restored = true;
    ShouldWriteOffStock = false;
    CancelReasonId = null;
    CancelComment = null;
  }

  /// <summary>
  /// Null, empty or whitespace-only comments are ignored. The comment list is created on first use,
  /// so this works on an order loaded without its comments.
  /// </summary>
  public void AddKitchenComment(string comment)
  {
    if (!string.IsNullOrWhiteSpace(comment))
    {
      if (this.OrderComments == null)
      {
        this.OrderComments = new List<OrderComment>();
      }

      this.OrderComments.Add(new OrderComment()
      {
        CommentType = OrderCommentType.Kitchen,
        Content = comment,
        Created = DateTime.Now,
      });
    }
  }

  /// <summary>
  /// DateTime.MinValue is the "still open" sentinel. A new order has default(DateTime), which
  /// equals MinValue, so it counts as open until Complete runs.
  /// </summary>
  public bool IsClosed()
  {
    return Closed != DateTime.MinValue;
  }

  /// <summary>
  /// True when the worker opened the order; an order nobody opened belongs to everyone.
  /// </summary>
  public bool MyOrder(int workerId) => WorkerCreateId == null || WorkerCreateId == workerId;

  /// <summary>
  /// Sets OnlineOrderId and creates the DeliveryDetail on first call, linked through the order's
  /// Id. Every later call overwrites all detail fields, including with null strings.
  /// </summary>
  public void UpsertDeliveryDetail(
    DeliveryAggregatorType aggregatorType,
    int onlineOrderId,
    string externalOrderId,
    string externalDisplayId,
    int stage,
    string paymentType,
    string commentToDestination,
    string commentToOrigin,
    bool productPaid)
  {
    OnlineOrderId = onlineOrderId;

    if (this.DeliveryDetail == null)
    {
      this.DeliveryDetail = new DeliveryDetail
      {
        OrderId = Id,
      };
    }

    this.DeliveryDetail.AggregatorType = aggregatorType;
    this.DeliveryDetail.ExternalOrderId = externalOrderId;
    this.DeliveryDetail.ExternalDisplayId = externalDisplayId;
    this.DeliveryDetail.Stage = stage;
    this.DeliveryDetail.PaymentType = paymentType;
    this.DeliveryDetail.CommentToDestination = commentToDestination;
    this.DeliveryDetail.CommentToOrigin = commentToOrigin;
    this.DeliveryDetail.ProductPaid = productPaid;
  }

  /// <summary>
  /// Clears both the detail and OnlineOrderId, the two values UpsertDeliveryDetail sets together.
  /// </summary>
  public void RemoveDeliveryDetail()
  {
    this.DeliveryDetail = null;
    OnlineOrderId = null;
  }

  /// <summary>
  /// Values outside 0..100 become 0 rather than being clamped: 150 gives 0, -5 gives 0, and 100
  /// stays 100. WaiterPercent changes only for DineIn orders and otherwise keeps its previous
  /// value. The parameters come in the order closed, opened, waiter.
  /// </summary>
  public void SetWorkerPercent(decimal closedPercent, decimal openedPercent, decimal waiterPercent)
  {
    if (OrderType == OrderType.DineIn)
    {
      WaiterPercent = (waiterPercent > 100 || waiterPercent < 0) ? 0 : waiterPercent;
    }

    WorkerCreatedPercent = (openedPercent > 100 || openedPercent < 0) ? 0 : openedPercent;
    WorkerClosedPercent = (closedPercent > 100 || closedPercent < 0) ? 0 : closedPercent;
  }
}
