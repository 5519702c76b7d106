/*
 * Input for the precheck link request. The constructor sets the table and order ids; order number,
 * amount, creation time and waiter are set afterwards. The service copies every field into its
 * body along with the organisation id.
 */
namespace Evnovik.Integration.Qrchik.Models;

public class QrchikPrecheckRequest
{
    public QrchikPrecheckRequest(string? hallTitle, string tableNumber, Guid tableSyncId, Guid orderSyncId)
    {
        HallTitle = hallTitle;
        TableNumber = tableNumber;
        TableSyncId = tableSyncId;
        OrderSyncId = orderSyncId;
    }

    public Guid OrderSyncId { get; set; }

    public Guid TableSyncId { get; set; }

    public string? HallTitle { get; set; }

    public string TableNumber { get; set; }

    public string OrderNumber { get; set; }

    public decimal OrderAmount { get; set; }

    public DateTime OrderCreatedTime { get; set; }

    public Guid? WaiterSyncId { get; set; }

    public string? WaiterName { get; set; } 
}
