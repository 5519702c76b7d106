/*
 * One recorded version of a transaction, with its amount, category, comment and state at that
 * point.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class TransactionHistoryDto
{
    public int Id { get; set; }
    /// <summary>
    /// UpdatedAt and WorkerUpdatedId are nullable, so an entry can have no update time or no
    /// updating worker.
    /// </summary>
    public DateTime? UpdatedAt { get; set; }
    public string Comment { get; set; }
    public decimal Amount { get; set; }
    public int CategoryId { get; set; }
    public string CategoryTitle { get; set; }
    public int? WorkerUpdatedId { get; set; }
    public string WorkerName { get; set; }
    public TransactionState State { get; set; }
}
