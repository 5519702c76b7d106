/*
 * Merchant id, worker name and the number of the Z-report to fetch.
 */
namespace TelviDor.VCR.Params
{
    public class ZReportInfoParam
    {
        public string MerchantId { get; set; }

        public string WorkerName { get; set; }
        
        public int Number { get; set; }
    }
}
