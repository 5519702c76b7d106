/*
 * Carries one table id, set through the constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class OrderSpittedDto
    {
        public OrderSpittedDto(int tableId)
        {
            TableId = tableId;
        }

        public int TableId { get; set; }
    }
}
