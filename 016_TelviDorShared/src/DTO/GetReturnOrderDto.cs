/*
 * Return-order view, with an extended subtype for payment and cancellation data.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO;

public class GetReturnOrderDto
{
    public int Id { get; set; }
    public DateTime ReturnDate { get; set; }
    public decimal ReturnAmount { get; set; }
    public bool ReturnToWarehouse { get; set; }
    public int OrderId { get; set; }
    public string Reason { get; set; }
    public OrderReturnStatus Status { get; set; }
    public int CreatedById { get; set; }
    public string CreatedBy { get; set; }
    public int WorkerShiftId { get; set; }

    /// <summary>
    /// Computed from Status only. It is false just for Cancelled, so any other status, including
    /// one where the return is already finished, reports true.
    /// </summary>
    public bool CanCancel => Status != OrderReturnStatus.Cancelled;
}

/// <summary>
/// Cancellation fields are nullable and stay null for a return never cancelled.
/// </summary>
public class GetReturnOrderExDto : GetReturnOrderDto
{
    public string PaymentMethod { get; set; }
    public DateTime? CanceledAt { get; set; }
    public int? CanceledById { get; set; }
    public string CanceledBy { get; set; }
}
