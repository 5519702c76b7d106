/*
 * One payment toward an Order, holding its amount and method, with flags for prepayment and
 * external payment. SyncId is fresh for each new instance.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class OrderPayment : BaseEntity, IStoreRemove
{
  [Column(TypeName = "decimal(16, 5)")]
  public decimal PaymentAmount { get; set; }
  public PaymentMethod PaymentMethod { get; set; }
  public int PaymentMethodId { get; set; }
  public int OrderId { get; set; }
  public Order Order { get; set; }
  public bool IsPrepay { get; set; }
  public bool IsExternal { get; set; }
  public Guid? SyncId { get; set; } = Guid.NewGuid();
}
