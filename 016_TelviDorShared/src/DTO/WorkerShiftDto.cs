/*
 * Full summary of one worker shift: cash at the start and end, totals by kind, debts, service
 * percentage, delivery, bonus, order and guest counts, the terminal, a Z-report link, the workers
 * who opened and closed it, amounts per payment type, and correction transactions. The derived
 * flags below work like those on GetWorkerShiftDto.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class WorkerShiftDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ClosedAt { get; set; }
    public decimal CashAtStartOfShift { get; set; }
    public decimal CashAtEndOfShift { get; set; }
    public decimal Total { get; set; }
    public decimal FixedTotal { get; set; }
    public decimal Difference { get; set; }
    public decimal TotalIncomes { get; set; }
    public decimal TotalOutcomes { get; set; }
    public decimal TotalCollection { get; set; }
    public decimal TotalPrePayment { get; set; }
    public decimal TotalReturnedPrePayment { get; set; }
    public decimal PayedDebt { get; set; }
    public decimal DebtAmount { get; set; }
    public decimal ServicePercentage { get; set; }
    public decimal DeliveryPrice { get; set; }
    public decimal TotalBonus { get; set; }
    public int TotalOrdersCount { get; set; }
    public int GuestsCount { get; set; }
    public int? TerminalId { get; set; }
    /// <summary>
    /// Nullable, so a shift can have no linked Z-report.
    /// </summary>
    public int? FiskalZReportId { get; set; }
    public string TerminalCode { get; set; }
    public int WorkerCreatedId { get; set; }
    public string WorkerCreatedName { get; set; }
    /// <summary>
    /// Nullable, so a shift may have no closing worker recorded.
    /// </summary>
    public int? WorkerClosedId { get; set; }
    public string WorkerClosedName { get; set; }
    public IEnumerable<PaymentAmountAndType> PaymentsAmount { get; set; }
    public IEnumerable<WorkerShiftCorrectionTransactions> WorkerShiftCorrectionTransactions { get; set; }
    public ShiftDifferenceType ShiftDifferenceType { get; set; }
    /// <summary>
    /// A ClosedAt left at DateTime.MinValue, the default of an unset DateTime, makes the shift read
    /// as open.
    /// </summary>
    public bool IsClosed => ClosedAt != DateTime.MinValue;
    public bool IsMigrated { get; set; }
    /// <summary>
    /// False only for NoDifference.
    /// </summary>
    public bool HasDifference => ShiftDifferenceType != ShiftDifferenceType.NoDifference;
}
