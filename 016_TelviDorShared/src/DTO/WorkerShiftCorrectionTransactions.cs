/*
 * One correction transaction of a shift, tied to an order number and the shift that order came
 * from; Amount and IsNegative are stored separately.
 */
namespace TelviDor.Shared.DTO;

public class WorkerShiftCorrectionTransactions
{
    public decimal Amount { get; set; }
    public int OrderFromWorkerShiftId { get; set; }
    public int ModelId { get; set; }
    public string OrderNumber { get; set; }
    public DateTime TransactionDate { get; set; }
    public bool IsNegative { get; set; }
}
