/*
 * Records a call-center order that was sent: its articul id, current order id, order number and
 * creation time.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class CallCenterSendedOrder
    {
        public int ArticulId { get; set; }
        public int CurrentOrderId { get; set; }
        public string OrderNumber { get; set; }
        public DateTime Created { get; set; }
    }
}
