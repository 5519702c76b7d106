/*
 * Inventory write-off with its warehouse and item lines; each item links back through
 * InventoryWriteoffId and to an ingredient through IngredientId, with an optional loaded
 * IngredientDto.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class InventoryWriteoffDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }    
    public int WorkerId { get; set; }
    public string Comment { get; set; }
    public int WarehouseId { get; set; }
    public string WarehouseTitle { get; set; }
    public InventoryStatus InventoryStatus { get; set; }
    public bool IsDeleted { get; set; }
    public IEnumerable<InventoryWriteoffItemDto> Items { get; set; }
}

/// <summary>
/// One ingredient line of a write-off; the actual, warehouse and write-off counts are decimals, so
/// they can hold fractional quantities, and the line also holds its own SelfPrice.
/// </summary>
public class InventoryWriteoffItemDto
{
    public int Id { get; set; }
    public decimal ActualCount { get; set; }
    public decimal WarehouseCount { get; set; }
    public decimal WriteoffCount { get; set; }
    public int InventoryWriteoffId { get; set; }
    public int IngredientId { get; set; }
    public bool IsDeleted { get; set; }
    public decimal SelfPrice { get; set; }
    public IngredientDto Ingredient { get; set; }
}
