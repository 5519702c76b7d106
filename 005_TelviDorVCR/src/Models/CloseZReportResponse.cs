/*
 * Empty type used as the Data payload of a YesPos Z-report close reply.
 */
namespace TelviDor.VCR.Models
{
    public class CloseZReportResponse
    {
    }
}
