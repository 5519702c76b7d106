/*
 * Event payload naming the courier, by id and name, assigned to the listed orders.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Events
{
    public class CourierAssignedEvent
    {
        public IEnumerable< int > OrdersIdList { get; set; }
        public int CourierId { get; set; }
        public string CourierName { get; set; }
    }
}
