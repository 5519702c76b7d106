/*
 * Four independent flags named for table, take-away, delivery and hall orders.
 */
namespace TelviDor.Shared.DTO
{
    public class DisplayOrderSetting
    {
        public bool DisplayTableOrders { get; set; }
        public bool DisplayTakeAwayOrders { get; set; }
        public bool DisplayDeliverOrders { get; set; }
        public bool DisplayHallOrders { get; set; }
    }
}
