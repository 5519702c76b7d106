/*
 * Row returned by an order filter, giving the order's identity, times, number, total, type, table
 * and its canceled, debt, call-center and external payment status. The class also implements
 * IHaveOrderTypeAndCallCenter.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    public class OrderFilterDTO : IHaveOrderTypeAndCallCenter
    {
        public int OrderId { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// Closed is a plain DateTime, not nullable, so it always holds a value; that value is
        /// DateTime.MinValue when it is left unset.
        /// </summary>
        public DateTime Closed { get; set; }
        public string OrderNumber { get; set; }
        public decimal Total { get; set; }
        public OrderType OrderType { get; set; }
        public bool IsCallCenter { get; set; }
        public string TableTitle { get; set; }
        public bool Canceled { get; set; }
        public bool HasDebt { get; set; }
        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
    }
}
