/*
 * Holds the data for a kitchen print job: order and worker details plus a list of title and amount
 * lines, each with an IP address.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.WebApi.Models
{
    public class KitchenPrintModel
    {
        public IEnumerable<TitleCountModel> Models { get; set; }
        public string WorkerMadeOperationName { get; set; }
        public string WorkerCreatedOrderName { get; set; }
        public DateTime Created { get; set; }
        public string OrderNumber { get; set; }
        public string OrderType { get; set; }
        public string PrinterName { get; set; }
        public string Comment { get; set; }
        public string HallTitle { get; set; }
    }

    public class TitleCountModel
    {
        public string Title { get; set; }
        /// <summary>
        /// Stored as a double, so fractional values are kept.
        /// </summary>
        public double CountOrTotal { get; set; }
        public string IpAddress { get; set; }

        /// <summary>
        /// This is the only constructor, so every line must supply all three values.
        /// </summary>
        public TitleCountModel(string title, double countOrTotal, string ipAddress)
        {
            Title = title;
            CountOrTotal = countOrTotal;
            IpAddress = ipAddress;
        }
    }
}
