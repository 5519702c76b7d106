/*
 * Carries the order and table ids of a released waiting table, set through the constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class AwatingTableReleasedDto
    {
        public AwatingTableReleasedDto(int orderId, int tableId)
        {
            OrderId = orderId;
            TableId = tableId;
        }

        public int OrderId { get; set; }

        public int TableId { get; set; }
    }
}
