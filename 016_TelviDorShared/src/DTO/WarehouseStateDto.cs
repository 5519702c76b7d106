/*
 * Sets or reports whether the warehouse with the given id is active.
 */
namespace TelviDor.Shared.DTO
{
    public class WarehouseStateDto
    {
        public bool IsActive { get; set; }
        public int Id { get; set; }
    }
}
