/*
 * EPOS Z-report summary with sale and refund counts, cash, card and VAT totals, and open and close
 * times kept as strings.
 */
namespace TelviDor.VCR.Models.EPOS
{
    public class EPosZReportInfo : IZReportInfo
    {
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
        /// IsOpen needs an empty CloseTime and a non-empty OpenTime. The two flags can never both
        /// be true. They are both false when both times are empty, or when CloseTime is " ",
        /// because whitespace is not empty for IsOpen yet is blank for IsClosed.
        /// </summary>
        public bool IsOpen => string.IsNullOrEmpty(CloseTime) && !string.IsNullOrEmpty(OpenTime);
        public bool IsClosed => !string.IsNullOrWhiteSpace(CloseTime);
    }
}
