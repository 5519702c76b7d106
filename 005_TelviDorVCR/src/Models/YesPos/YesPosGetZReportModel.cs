/*
 * Request parameters naming a Z-report by its number.
 */
namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosGetZReportModel
    {
        public int Number { get; set; }
    }
}
