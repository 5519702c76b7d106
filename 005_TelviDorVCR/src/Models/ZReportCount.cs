/*
 * Holds the integer count returned by the YesPos Z-report count call.
 */
namespace TelviDor.VCR.Models
{
    public class ZReportCount
    {
        public int Count { get; set; }
    }
}
