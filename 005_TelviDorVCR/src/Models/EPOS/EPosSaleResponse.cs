/*
 * Outcome returned by both MakeSaleRequest and MakeReceiptRefundRequest.
 */
namespace TelviDor.VCR.Models.EPOS
{
    public class EPosSaleResponse
    {
        public bool Error { get; set; }
        public string Message { get; set; }
        
        public string PayCheck { get; set; }
        public string QrPath { get; set; }
        public string DateTime { get; set; }
        public EposRecipeSaleResponse Info { get; set; }

        /// <summary>
        /// Depends only on Message: a blank message counts as success even when Error is true.
        /// </summary>
        public bool Success => string.IsNullOrWhiteSpace(Message);
    }
}
