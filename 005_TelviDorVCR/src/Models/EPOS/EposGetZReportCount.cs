/*
 * Result of a Z-report count request, with a success flag and error text.
 */
namespace TelviDor.VCR.Models.EPOS
{
    public class EposGetZReportCount
    {
        public int Count { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
