/*
 * History entry of a write-off, holding InventoryWriteoffItemHistory items and pointing back to
 * the InventoryWriteoff it records.
 */
namespace TelviDor.Domain.Entities
{
    public class InventoryWriteoffHistory : InventoryWriteoffBase<InventoryWriteoffItemHistory>
    {
        public InventoryWriteoff InventoryWriteoff { get; set; }
        public int InventoryWriteoffId { get; set; }
    }
}
