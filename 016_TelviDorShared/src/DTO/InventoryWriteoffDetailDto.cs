/*
 * Detailed view of one inventory write-off: the worker's name, comment, status, deletion flag, and
 * its item lines as InventoryWriteoffItemDto.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class InventoryWriteoffDetailDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public string WorkerName { get; set; }
    public string Comment { get; set; }
    public InventoryStatus InventoryStatus { get; set; }
    public bool IsDeleted { get; set; }
    public IEnumerable<InventoryWriteoffItemDto> Items { get; set; }
}
