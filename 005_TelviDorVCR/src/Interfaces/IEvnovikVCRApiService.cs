/*
 * Declares the Evnovik provider contract and the JSON bodies that ISmartoneApiService takes for
 * sales and refunds. Their wire names are fixed with Newtonsoft JsonProperty attributes. Evnovik
 * calls report back through EvnovikVCRResult, which carries typed Data for sale, refund, Z-report
 * open and Z-report info. A sale nests items with their taxes, a cash payment block and coded
 * extra payments.
 */
using TelviDor.VCR.Models.Evnovik;
using TelviDor.VCR.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.VCR.Interfaces
{
    /// <summary>
    /// Contract for the Evnovik provider; SetUri must be called before requests.
    /// </summary>
    public interface IEvnovikVCRApiService
    {
        public void SetUri(string uri);
        Task<EvnovikVCRResult> GetEvnovikHealth();
        Task<EvnovikVCRResult<EvnovikVCRSaleResponse>> MakeSale(EvnovikVCRSale evnovikVCRSale);
        Task<EvnovikVCRResult<EvnovikVCRSaleResponse>> MakeRefund(EvnovikVCRRefund evnovikVCRRefund);
        Task<EvnovikVCRResult<OpenZReportResponse>> OpenZReport();
        Task<EvnovikVCRResult<EvnovikVcrZReportInfoResponse>> GetZReportInfo();
        Task<EvnovikVCRResult> CloseZReport();
    }

    /// <summary>
    /// Every money and quantity field is a long, so values go out as whole numbers with no
    /// fractional part.
    /// </summary>
    public class SmartoneSaleRequest
    {
        [JsonProperty("docTime")]
        public string DocTime { get; set; }

        [JsonProperty("docNumber")]
        public string DocNumber { get; set; }

        [JsonProperty("departmentName")]
        public string DepartmentName { get; set; }

        [JsonProperty("departmentCode")]
        public string DepartmentCode { get; set; }

        [JsonProperty("employeeName")]
        public string EmployeeName { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// Under Newtonsoft's default null handling, an unset list is written as "items": null
        /// rather than as an empty array.
        /// </summary>
        [JsonProperty("items")]
        public List<SmartoneItem> Items { get; set; }

        [JsonProperty("payments")]
        public SmartonePayments Payments { get; set; }

        [JsonProperty("extraPayments")]
        public List<SmartoneExtraPayment> ExtraPayments { get; set; }
    }

    /// <summary>
    /// Inherits every sale field, so a refund body repeats the full item and payment layout and
    /// adds the parent document link, check number, original amount and rrn.
    /// </summary>
    public class SmartoneRefundRequest : SmartoneSaleRequest
    {
        [JsonProperty("parentDocID")] 
        public string ParentDocId { get; set; }

        [JsonProperty("checkNum")] 
        public string CheckNum { get; set; }

        [JsonProperty("originAmount")] 
        public long OriginAmount { get; set; }

        [JsonProperty("rrn")] 
        public string Rrn { get; set; }
    }

    public class SmartoneItem
    {
        [JsonProperty("itemName")]
        public string ItemName { get; set; }

        [JsonProperty("itemQty")]
        public long ItemQty { get; set; }

        [JsonProperty("itemAmount")]
        public long ItemAmount { get; set; }

        [JsonProperty("discount")]
        public long Discount { get; set; }

        [JsonProperty("itemBarcode")]
        public string ItemBarcode { get; set; }

        [JsonProperty("itemQRCode")]
        public string ItemQRCode { get; set; }

        [JsonProperty("itemCode")]
        public string ItemCode { get; set; }

        [JsonProperty("itemUnitCode")]
        public string ItemUnitCode { get; set; }

        [JsonProperty("itemTaxes")]
        public List<SmartoneItemTax> ItemTaxes { get; set; }
    }

    public class SmartoneItemTax
    {
        [JsonProperty("taxName")]
        public string TaxName { get; set; }

        [JsonProperty("taxPrc")]
        public long TaxPrc { get; set; }

        /// <summary>
        /// This is the only nullable tax field, so it is the one that can be sent as null. The
        /// other numeric tax field always has a value and sends 0 when unset.
        /// </summary>
        [JsonProperty("calcType")]
        public int? CalcType { get; set; }

        [JsonProperty("taxCode")]
        public string TaxCode { get; set; }
    }

    /// <summary>
    /// Carries only a cash total; amounts tied to a payment code travel in ExtraPayments instead.
    /// </summary>
    public class SmartonePayments
    {
        [JsonProperty("cashAmount")]
        public long CashAmount { get; set; }
    }

    public class SmartoneExtraPayment
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }

        [JsonProperty("trxParams")]
        public SmartoneTrxParams TrxParams { get; set; }
    }

    public class SmartoneTrxParams
    {
        /// <summary>
        /// Uses the snake_case name card_type, unlike the camelCase names used elsewhere in these
        /// bodies.
        /// </summary>
        [JsonProperty("card_type")]
        public string CardType { get; set; }
    }
}
