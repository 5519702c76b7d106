/*
 * Courier id and name, nested inside CallCenterOrder.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CourierDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
