/*
 * Holds the worker report rows together with a separate take-away amount.
 */
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO;

public class WorkerReportModelData
{
    public IEnumerable<WorkerReportModel> Items { get; set; }

    public decimal OrderItemsTableTakeAwayAmount { get; set; }
}
