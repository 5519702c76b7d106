/*
 * Wraps a shift together with its VCR state: an optional VCR type, whether VCR is configured, the
 * Z-report open and closed flags and an error code, implementing IZReport.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class ActiveShiftExDto : IZReport
    {
        public ActiveShiftDto Shift { get; set; }

        public VCRType? VCRType { get; set; }

        public bool IsVCRConfigured { get; set; }
        public bool IsZReportOpen { get; set; }

        public bool IsZReportClosed { get; set; }

        public int VCRErrorCode { get; set; }
    }
}
