/*
 * Names the table and the order whose service stopped; both values are set through its only
 * constructor.
 */
namespace TelviDor.Shared.DTO;

public class ServiceStopped
{
    public ServiceStopped(int tableId, int orderId)
    {
        TableId = tableId;
        OrderId = orderId;
    }

    public int TableId { get; set; }
    public int OrderId { get; set; }
}
