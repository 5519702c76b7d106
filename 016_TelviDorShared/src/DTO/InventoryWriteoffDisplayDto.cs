/*
 * List row for an inventory write-off, with its warehouse, its worker's name, and whether it is
 * the last inventory.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class InventoryWriteoffDisplayDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public InventoryStatus InventoryStatus { get; set; }
    public bool IsDeleted { get; set; }
    public string WorkerName { get; set; }
    public string Comment { get; set; }
    public int WarehouseId { get; set; }
    public string WarehouseTitle { get; set; }
    public bool LastInventory { get; set; }

    public bool IsCanceled => InventoryStatus == InventoryStatus.Canceled;
    /// <summary>
    /// Editable only when the status is Inprogress and LastInventory is set; if either condition
    /// fails, the row is read-only.
    /// </summary>
    public bool CanEdit => InventoryStatus == InventoryStatus.Inprogress && LastInventory;
}
