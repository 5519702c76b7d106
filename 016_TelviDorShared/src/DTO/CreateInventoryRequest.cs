/*
 * Names the warehouse for which an inventory is to be created.
 */
namespace TelviDor.Shared.DTO
{
    public class CreateInventoryRequest
    {
        public int WarehouseId { get; set; }
    }
}
