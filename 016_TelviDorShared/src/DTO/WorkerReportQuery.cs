/*
 * Filters for a worker report: a date range, the OnlyFiskal flag, shift number, product group,
 * order type, and two service-percentage switches.
 */
namespace TelviDor.Shared.DTO;

public class WorkerReportQuery

{
    public DateTime From { get; set; }
    public DateTime To { get; set; }
    public bool OnlyFiskal { get; set; }
    public string ShiftNumber { get; set; }
    public int ProductGroupId { get; set; }
    public IEnumerable<int> C { get; set; }
    public int OrderType { get; set; }
    public bool IncludeExcludedSP { get; set; }
    public bool ExcludeTableWithoutServicePercentage { get; set; }
}
