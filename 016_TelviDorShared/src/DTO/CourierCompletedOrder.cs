/*
 * Records where and when a courier finished delivering an order.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class CourierCompletedOrder
    {
        public int OrderId { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public DateTime DeliverEndAt { get; set; }

        public override string ToString()
        {
            // Joins the four fields with hyphens and formats the end time as dd.MM.yyyy HH:mm,
            // dropping the seconds.
            return $"{OrderId}-{Latitude}-{Longitude}-{DeliverEndAt:dd.MM.yyyy HH:mm}";
        }
    }
}
