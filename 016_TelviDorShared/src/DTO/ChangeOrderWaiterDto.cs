/*
 * Request to move an order to another worker, with a flag for notifying others.
 */
namespace TelviDor.Shared.DTO
{
    public class ChangeOrderWaiterDto
    {
        public bool NotifyOthers { get; set; }
        public int OrderId { get; set; }
        public int WorkerId { get; set; }
    }
}
