/*
 * Identifies a printed order by its id and table id; the parameterless constructor leaves both at
 * zero.
 */
namespace TelviDor.Shared.Models
{
    public class OrderPrinted
    {
        public OrderPrinted()
        {
        }

        public OrderPrinted(int id, int tableId)
        {
            Id = id;
            TableId = tableId;
        }

        public int Id { get; set; }
        public int TableId { get; set; }
    }
}
