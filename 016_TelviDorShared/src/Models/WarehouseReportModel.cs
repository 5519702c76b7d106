/*
 * Warehouse stock row; Count is a double here, unlike the decimal counts elsewhere.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class WarehouseReportModel
    {
        public string CategoryTitle { get; set; }
        public string ProductTitle { get; set; }
        public double Count { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
