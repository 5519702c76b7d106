/*
 * Talks to a fiscal module whose API gives each operation its own relative path, posted through
 * VCRHttpClient.PostEvnovikVcrAsync. That client turns network errors, timeouts, server errors and
 * JSON failures into an EvnovikVCRResult instead of throwing, so these methods only forward the
 * result. Calls without a payload send an empty JSON body. SetUri must run before the first
 * request, because the relative paths resolve against the base address it sets. The remaining
 * classes are the JSON shapes of Z-report info, sales, refunds and the sale reply.
 */
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models.Evnovik;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.VCR.Services
{
    public class EvnovikVcrApiService : IEvnovikVCRApiService
    {
        private readonly VCRHttpClient _client;

        public EvnovikVcrApiService(VCRHttpClient vCRHttpClient)
        {
            _client = vCRHttpClient;
        }
        public async Task<EvnovikVCRResult> GetEvnovikHealth()
        {
            // No data is passed, so the client posts an empty body with a JSON content type.
            var result = await _client.PostEvnovikVcrAsync<object>("api/health");
            return result;
        }

        public async Task<EvnovikVCRResult<OpenZReportResponse>> OpenZReport()
        {
            var result = await _client.PostEvnovikVcrAsync<OpenZReportResponse>("api/zreport/open");
            return result;
        }

        public async Task<EvnovikVCRResult> CloseZReport()
        {
            var result = await _client.PostEvnovikVcrAsync<object>("api/zreport/close");
            return result;
        }
        public async Task<EvnovikVCRResult<EvnovikVcrZReportInfoResponse>> GetZReportInfo()
        {
            var result = await _client.PostEvnovikVcrAsync<EvnovikVcrZReportInfoResponse>("api/zreport/info");
            return result;
        }

        public async Task<EvnovikVCRResult<EvnovikVCRSaleResponse>> MakeSale(EvnovikVCRSale evnovikVCRSale)
        {
            // The sale object is serialized whole as the JSON body of the request.
            var result = await _client.PostEvnovikVcrAsync<EvnovikVCRSaleResponse>("api/sale", evnovikVCRSale);
            return result;
        }

        public async Task<EvnovikVCRResult<EvnovikVCRSaleResponse>> MakeRefund(EvnovikVCRRefund evnovikVCRRefund)
        {
            var result = await _client.PostEvnovikVcrAsync<EvnovikVCRSaleResponse>("api/refund", evnovikVCRRefund);
            return result;
        }

        public void SetUri(string uri)
        {
            // Only the first call sets the address; any later call with a different uri is
            // ignored.
            if (_client.HttpClient.BaseAddress == null)
            {
                _client.HttpClient.BaseAddress = new Uri(uri);
            }
        }
    }

    public class OpenZReportResponse
    {
        public int Id { get; set; }
    }

    public class EvnovikVcrZReportInfoResponse
    {
        /// <summary>
        /// Nullable, so a reply with a missing or null shift id still deserializes.
        /// </summary>
        public int? EvnovikVCRShiftId { get; set; }
        public string TerminalID { get; set; }
        /// <summary>
        /// Open and close times stay as the strings the device sends; no date parsing happens here.
        /// </summary>
        public string OpenTime { get; set; }
        public string CloseTime { get; set; }
        public int ZReportIndex { get; set; }
        public int TotalSaleCount {  get; set; }
        public int TotalRefundCount { get; set; }
        public int FirstReceiptSeq {  get; set; }
        public int LastReceiptSeq { get; set; }
        /// <summary>
        /// Each total holds separate sale and refund sums as whole numbers.
        /// </summary>
        public TotalsZReport TotalCash { get; set; }
        public TotalsZReport TotalCard { get; set; }
        public TotalsZReport TotalVAT { get; set; }
    }

    public class TotalsZReport
    {
        public long Sale {  get; set; }
        public long  Refund {  get; set; }
    }

    public class EvnovikVCRSale
    {
        public string CashierName { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Items and payments are serialized as JSON arrays in enumeration order.
        /// </summary>
        public IEnumerable<EvnovikVCRSaleItem> Items { get; set; }
        public IEnumerable<EvnovikVCRPayment> Payments { get; set; }
    }

    public class EvnovikVCRSaleItem
    {
        public string Name { get; set; }
        /// <summary>
        /// Quantity, discount, amount and VAT are long integers, so they cannot carry fractional
        /// values.
        /// </summary>
        public long Quantity { get; set; }
        public long Discount { get; set; }
        public long Amount { get; set; }
        public string[] Labels { get; set; }
        public string Icps { get; set; }
        /// <summary>
        /// PackageCode and Barcode are nullable and may be left unset.
        /// </summary>
        public string? PackageCode { get; set; }
        public string? Barcode { get; set; }
        public long VatValue { get; set; }
        public int OwnerType { get; set; }
    }

    public class EvnovikVCRPayment
    {
        public EvnovikVCRSalePaymentType Type { get; set; }
        public long Amount { get; set; }
        public EvnovikVCRCardType CardType { get; set; }
    }

    /// <summary>
    /// A refund carries every sale field, plus RefundInfo with the terminal, receipt sequence, time
    /// and fiscal sign.
    /// </summary>
    public class EvnovikVCRRefund : EvnovikVCRSale
    {
        public EvnovikVCRRefundData RefundInfo { get; set; }
    }

    public class EvnovikVCRRefundData
    {
        public string TerminalID { get; set; }
        /// <summary>
        /// These four fields mirror those returned in EvnovikVCRSaleResponse, so a stored sale
        /// response can fill them.
        /// </summary>
        public ulong  ReceiptSeq { get; set; }
        public string DateTime { get; set; }
        public string FiscalSign { get; set; }
    }
    
    public class EvnovikVCRSaleResponse
    {
        public string Id {  get; set; }
        /// <summary>
        /// Amount is decimal here, unlike the long amounts used in the requests.
        /// </summary>
        public decimal Amount { get; set; }
        public string QRCodeURL { get; set; }
        public string TerminalID { get; set; }
        /// <summary>
        /// Sent back as a string, whereas EvnovikVCRRefundData.ReceiptSeq is a ulong, so building a
        /// refund from this reply requires parsing it.
        /// </summary>
        public string ReceiptSeq { get; set; }
        public string DateTime { get; set; }
        public string FiscalSign { get; set; }
    }
}
