/*
 * Flat view of one payment transaction that joins its account, category, destination account,
 * worker, terminal and shift references with their display names.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class TransactionDto
{
    public int Id { get; set; }
    public DateTime Date { get; set; }
    public string AccountTitle { get; set; }
    public int? AccountId { get; set; }
    public int CategoryId { get; set; }
    public string CategoryTitle { get; set; }
    public string Comment { get; set; }
    public decimal Amount { get; set; }
    public PaymentTransactionType TransactionType { get; set; }
    public TransactionState State { get; set; }
    public TransactionModelType TransactionModelType { get; set; }
    public int? TransactionModelId { get; set; }
    public AccountType AccountType { get; set; }
    public string ToAccountTitle { get; set; }
    public int? ToAccountId { get; set; }
    public int? WorkerId { get; set; }
    public int? TerminalId { get; set; }
    public int? WorkerShiftId { get; set; }
    public string TerminalCode { get; set; }
    public string WorkerName { get; set; }
    public string UpdatedWorkerName { get; set; }
    public bool IsUpdated { get; set; }
    /// <summary>
    /// Computed from State, so it is true only for CanceledByUpdating; by contrast, IsUpdated is a
    /// stored flag that is set separately.
    /// </summary>
    public bool IsCanceled => State == TransactionState.CanceledByUpdating;
    /// <summary>
    /// IsIncome and IsOutcome are independent stored flags, and nothing here forces exactly one of
    /// them to be true.
    /// </summary>
    public bool IsIncome { get; set; }
    public bool IsOutcome { get; set; }
}
