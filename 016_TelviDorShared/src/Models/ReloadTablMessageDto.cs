/*
 * Names a table by id; the empty constructor lets serializers create an instance before setting
 * TableId.
 */
namespace TelviDor.Shared.Models
{
    public class ReloadTablMessageDto
    {
        public ReloadTablMessageDto(int tableId)
        {
            TableId = tableId;
        }
        
        public ReloadTablMessageDto()
        {
        }
        public int TableId { get; set; }
    }
}
