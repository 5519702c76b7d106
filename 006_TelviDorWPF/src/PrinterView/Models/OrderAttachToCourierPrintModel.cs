/*
 * A plain data holder for one printout, carrying an order count, a creation time, a money total, a
 * worker name and a courier name.
 */
using System;

namespace TelviDor.WPF.PrinterView.Models
{
    public class OrderAttachToCourierPrintModel
    {
        public int OrdersCount { get; set; }
        public DateTime Created { get; set; }
        public decimal Total { get; set; }
        public string WorkerFIO { get; set; }
        public string CourierName { get; set; }
    }
}
