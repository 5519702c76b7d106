/*
 * Links a product as a selectable modifier within a modifier group, with amount limits and a sort
 * priority. By default at most one unit can be chosen and none is preselected.
 */
using System;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class ProductModifier : BaseEntity, INeedSync, ISyncable 
{
  public int ProductModifierGroupId { get; set; }
  public ProductModifierGroup ProductModifierGroup { get; set; }

  public int ModifierProductId { get; set; }
  public Product ModifierProduct { get; set; }

  public int MinAmount { get; set; } 
  public int MaxAmount { get; set; } = 1;
  public int DefaultAmount { get; set; } = 0;
  public int FreeAmount { get; set; } 
  public bool HideIfDefaultAmount { get; set; }  
  public int Priority { get; set; } 
  public bool NeedSync { get; set; }
  public Guid SyncId { get; set; }

  /// <summary>
  /// Derived from MinAmount, not stored: MinAmount 1 gives true, and 0 gives false.
  /// </summary>
  public bool IsRequired => MinAmount > 0;
}
