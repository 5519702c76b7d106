/*
 * Wraps an EPosZReportInfo with a success flag and error text.
 */
namespace TelviDor.VCR.Models.EPOS
{
    public class EPosZReportInfoResponse
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public EPosZReportInfo EPosZReportInfo { get; set; }
    }
}
