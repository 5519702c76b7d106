/*
 * Order line entity that carries pricing, VAT, cost, recipe snapshot, combo and modifier data for
 * an item. It can also record the order it was moved from. ModifiersTotal is computed on read and
 * never stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class OrderItem : OrderItemBase, INeedSync, ISyncable,IStoreRemove
{
  /// <summary>
  /// nameof strings for Price, Total and Count, so a rename of those properties updates these
  /// values too.
  /// </summary>
  public static string PriceName => nameof(Price);
  public static string TotalName => nameof(Total);
  public static string CountName => nameof(Count);

  /// <summary>
  /// Sum of each modifier's ChargedTotal. A null or empty modifier collection gives 0.
  /// </summary>
  [NotMapped]
  public decimal ModifiersTotal => OrderItemModifiers?.Sum(m => m.ChargedTotal) ?? 0m;

  public int? RecipeSnapshootId { get; set; }
  public DateTime Created { get; set; }
  public int ArticulId { get; set; }

  [Column(TypeName = "decimal(8, 3)")]
  public decimal WorkerPercent { get; set; }

  public bool UseInServicePercentage { get; set; } = false;
  public bool NeedSync { get; set; }

  [Column(TypeName = "decimal(5, 2)")]
  public decimal VATPercent { get; set; }

  [Column(TypeName = "decimal(16, 5)")]
  public decimal SelfPrice { get; set; }

  public RecipeSnapshoot RecipeSnapshoot { get; set; }

  public DateTime? MovedFromOrderAt { get; set; }
  public bool IsCombo { get; set; }
  public ICollection<OrderComboItem>? OrderComboItems { get; set; }
  public int? FromOrderId { get; set; }
  public Order FromOrder { get; set; }

  /// <summary>
  /// Maps to PostgreSQL's xmin system column.
  /// </summary>
  [Column("xmin", TypeName = "xid")]
  public uint Version { get; set; }

  public ICollection<OrderItemModifier> OrderItemModifiers { get; set; }




  /// <summary>
  /// Out-of-range values become 0, not the nearest bound: 120 gives 0, and 12.5 stays 12.5.
  /// </summary>
  public void SetWorkerPercent(decimal percent)
  {
    if (percent > 100 || percent < 0)
    {
      percent = 0;
    }

    WorkerPercent = percent;
  }
}
