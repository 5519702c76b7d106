/*
 * Describes an order handed to a courier, with customer data, courier, delivery times and a
 * derived flag that says whether it can still be reattached.
 */
using TelviDor.Shared;
using System;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class OrderCourier : OrderBase
    {
        public string CustomerAddress { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public int ArticulId { get; set; }
        public int? CourierId { get; set; }
        public string CourierName { get; set; }
        public DateTime DeliverStart { get; set; }
        public DateTime DeliverEnd { get; set; }


        /// <summary>
        /// Evaluated on every read against local time. It is true while now is no later than
        /// DeliverStart plus Constants.DeliverTimeToReattachOrderInDays days.
        /// </summary>
        public bool CanReattachOrder => DateTime.Now <= DeliverStart.AddDays(Constants.DeliverTimeToReattachOrderInDays);
    }
}
