/*
 * Reports a shift id, whether VCR is configured, whether the Z-report closed too, an error code
 * and Z-report info, implementing IZReport.
 */
namespace TelviDor.Shared.DTO
{
    public class CloseShiftDto : IZReport
    {
        public int ShiftId { get; set; }

        public bool IsVCRConfigured { get; set; }

        public bool ZReportAlsoClosed { get; set; }

        public int VCRErrorCode { get; set; }

        public ZReportInfoDto ZReportInfoDto { get; set; }
    }
}
