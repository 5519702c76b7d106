/*
 * Receipt request with positions of type T, payments and decimal money values. Service and
 * delivery each have their own title, barcode, package code and icps fields beside ServiceTotal
 * and DeliverPrice. The request also carries VAT settings, a discount percent, auth and cashier
 * and company fields. There are no JsonProperty attributes here, so serializers use the property
 * names as they are.
 */
using System.Collections.Generic;

namespace TelviDor.VCR.Models.Request
{
    public class MakeRecipeRequestBase<T>
    {
        public string Code { get; set; }

        public string RegosVCRId { get; set; }

        public IEnumerable<T> Positions { get; set; }

        public IEnumerable<VCRPayment> Payments { get; set; }
    
        public decimal ServiceTotal { get; set; }

        public decimal DeliverPrice { get; set; }
    
        public bool UseVAT { get; set; }

        public decimal VATPercent { get; set; }

        public string ServiceTitle { get; set; }

        public string ServiceBarcode { get; set; }

        public string ServicePackageCode { get; set; }
    
        public string Serviceicps { get; set; }

        public string DeliverTitle { get; set; }

        public string DeliverBarcode { get; set; }

        public string Delivericps { get; set; }

        public string DeliverPackageCode { get; set; }

        public string Auth { get; set; }

        public decimal DiscountPercent { get; set; }

        public string CashierName { get; set; }

        public string CompanyName { get; set; }

        public string CompanyAddress { get; set; }

        public string CompanINN { get; set; }
    }
}
