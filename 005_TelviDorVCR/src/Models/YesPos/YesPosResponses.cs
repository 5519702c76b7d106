/*
 * YesPos response shapes. The generic envelope judges success only by Message, not by Code.
 * YesPosSaleResponseRaw keeps Data as a raw JToken so the service can check Code before typing it.
 * ZReportCountCount matches a body that nests the count under Result.
 */
using Newtonsoft.Json.Linq;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosSaleResponse
    {
        public string AppletVersion { get; set; }
        public string QRCodeURL { get; set; }
        public string TerminalID { get; set; }
        public string ReceiptSeq { get; set; }
        public string DateTime { get; set; }
        public string FiscalSign { get; set; }
    }

    public class YesPosSaleResponseBase<TResponse>
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public TResponse Data { get; set; }

        /// <summary>
        /// The compare is exact, so a reply with Code 0 and Message "ok" counts as failure.
        /// </summary>
        public bool IsSuccess => Message == "OK";
    }

    public class ZReportCountCount
    {
        public ZReportCount Result { get; set; }
    }

    /// <summary>
    /// used only for internal purposes
    /// </summary>
    public class YesPosSaleResponseRaw
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public JToken Data { get; set; }
    }

    public class YesPosZReportInfo:  IZReportInfo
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
        /// IsOpen needs an OpenTime and an empty CloseTime, while IsClosed needs non-blank
        /// CloseTime text, so a whitespace-only CloseTime makes both false.
        /// </summary>
        public bool IsOpen => string.IsNullOrEmpty(CloseTime) && !string.IsNullOrEmpty(OpenTime);
        public bool IsClosed => !string.IsNullOrWhiteSpace(CloseTime);
    }

    public class YesPosZReportRespose
    {
        /// <summary>
        /// Here Data arrives as a plain string, unlike in the generic envelope.
        /// </summary>
        public string Data { get; set; }
        
        public string Message { get; set; }
        
        public int Code { get; set; }
    }
}
