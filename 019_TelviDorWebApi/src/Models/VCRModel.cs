/*
 * Data for one fiscal receipt: payments, positions, cashier and company details, VAT percent, Auth
 * and MerchantId, and a latitude and longitude. RefundData travels with it.
 */
using TelviDor.VCR.Models;
using System.Collections.Generic;

namespace TelviDor.WebApi.Models
{
    public class VCRModel
    {
        public string Id { get; set; }

        public string VCRId { get; set; }

        public IEnumerable<VCRPayment> Payments { get; set; }

        public IEnumerable<VCRPosition> Positions { get; set; }

        public RefundData RefundData { get; set; }

        public string CashierName { get; set; }

        public string CompanyAddress { get; set; }

        public string CompanyName { get; set; }

        public string CompanINN { get; set; }

        public decimal VATPercent { get; set; }

        public string Auth { get; set; }

        public string MerchantId { get; set; }
        
        public float Latitude { get; set; }
        
        public float Longitude { get; set; }
    }

    /// <summary>
    /// Refund-related fiscal fields, all kept as strings, including the date-time and raw JSON
    /// data.
    /// </summary>
    public class RefundData
    {
        public string TerminalId { get; set; }
        public string RecipeSeq { get; set; }
        public string DateTime { get; set; }
        public string FiscalSign { get; set; }
        public string JsonData { get; set; }
    }
}
