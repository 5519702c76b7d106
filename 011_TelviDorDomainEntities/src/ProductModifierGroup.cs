using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

/// <summary>
/// Ties one product to a category whose products act as its modifiers, with limits on how many may
/// be picked.
/// </summary>
public class ProductModifierGroup : BaseEntity, INeedSync, ISyncable 
{

  public int ProductId { get; set; }
  public Product Product { get; set; }


  public int ModifierCategoryId { get; set; }     
  public ProductCategory ModifierCategory { get; set; }

  public int MinAmount { get; set; }  // Минимальное количество модификаторов
  public int MaxAmount { get; set; }  // Максимальное количество модификаторов
  public int FreeAmount { get; set; }      // Бесплатное количество модификаторов
  /// <summary>
  /// Stored separately from MinAmount. Unlike ProductModifier.IsRequired, nothing here keeps the
  /// two consistent.
  /// </summary>
  public bool Required { get; set; }     // Обязательно ли выбирать модификаторы из этой группы
  public bool ChildModifiersHaveMinMaxRestrictions { get; set; }
  public int Priority { get; set; }      // Приоритет для сортировки
  public bool NeedSync { get; set; }
  public Guid SyncId { get; set; }
  public ICollection<ProductModifier> Modifiers { get; set; }
}
