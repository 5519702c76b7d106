/*
 * Shift-data reply that fills the shared Z-report shape from the Smartone side. Only isShiftOpen
 * has an explicit JSON name; the other properties bind by their C# names, which Newtonsoft matches
 * case-insensitively when reading.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class ShiftDataResponse: SmartoneBaseResponse, IZReportInfo
    {
        [JsonProperty("isShiftOpen")]
        public bool IsOpen { get; set; }
        public string AppletVersion { get; set; }
        public int TotalRefundCount { get; set; }
        public int Count { get; set; }
        public decimal TotalSaleVAT { get; set; }
        public decimal TotalSaleCard { get; set; }
        public decimal TotalRefundCard { get; set; }
        public decimal TotalRefundVAT { get; set; }
        public string FirstReceiptSeq { get; set; }
        public string LastReceiptSeq { get; set; }
        public string TerminalID { get; set; }
        public decimal TotalRefundCash { get; set; }
        public decimal TotalSaleCash { get; set; }
        public string OpenTime { get; set; }
        public string CloseTime { get; set; }
        public int Number { get; set; }
        public int TotalSaleCount { get; set; }
        /// <summary>
        /// This is the plain negation of the deserialized flag, so a missing isShiftOpen leaves
        /// IsOpen false and IsClosed true.
        /// </summary>
        public bool IsClosed => !IsOpen;
    }
}
