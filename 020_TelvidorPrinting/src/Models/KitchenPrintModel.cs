/*
 * Holds the data for one kitchen ticket: the order header fields plus the items to print. The
 * print service copies it once per printer and take-away group before drawing.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Printing.Models
{
    public class KitchenPrintModel
    {
        public string WorkerMadeOperationName { get; set; }
        public string WorkerCreatedOrderName { get; set; }
        public IEnumerable<TitleCountModel> Models { get; set; }
        public DateTime Created { get; set; }
        public string OrderNumber { get; set; }
        public string OrderType { get; set; }
        public string PrinterName { get; set; }
        public string Comment { get; set; }

        public string HallTitle { get; set; }
    }
}
