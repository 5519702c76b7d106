/*
 * Summarizes one worker shift for listing: its open and close times, totals, order count,
 * terminal, and the workers who opened and closed it.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class GetWorkerShiftDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ClosedAt { get; set; }
    public decimal Difference { get; set; }
    public decimal Total { get; set; }
    public int TotalOrdersCount { get; set; }
    public int? TerminalId { get; set; }
    public string TerminalCode { get; set; }
    public int WorkerCreatedId { get; set; }
    public string WorkerCreatedName { get; set; }
    public int? WorkerClosedId { get; set; }
    public string WorkerClosedName { get; set; }
    public ShiftDifferenceType ShiftDifferenceType { get; set; }
    public bool HasCorrelations { get; set; }
    /// <summary>
    /// An unset DateTime equals DateTime.MinValue, so a ClosedAt left at its default makes the
    /// shift read as open; any other value reads as closed.
    /// </summary>
    public bool IsClosed => ClosedAt != DateTime.MinValue;
    public bool IsMigrated { get; set; }
    /// <summary>
    /// False only for NoDifference; every other ShiftDifferenceType counts as a difference.
    /// </summary>
    public bool HasDifference => ShiftDifferenceType != ShiftDifferenceType.NoDifference;
}
