/*
 * Report row for one pre-order: when it was created and reserved, its type, hall and table, the
 * customer's phone, the total, the prepaid amount and its state.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    public class PreOrderReport
    {
        public int PreOrderId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ReservedAt { get; set; }

        public OrderType OrderType { get; set; }
        public string HallTitle { get; set; }
        public string TableTitle { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public decimal Total { get; set; }
        public decimal PrePaymentTotal { get; set; }
        public PreOrderState State { get; set; }

        /// <summary>
        /// Joins the two titles with a space, so "Hall 1" and "T4" give "Hall 1 T4". A null part
        /// becomes empty, which leaves a stray space.
        /// </summary>
        public string HallAndTableTitle => HallTitle + " " + TableTitle;
    }
}
