/*
 * Mutable result holder for a loyalty hold: its Guid, expiry time and available balance.
 */
using System;

namespace TelviDor.WebApi.Services.Loyalty;

public class LoyaltyHoldResultDto
{
    public Guid HoldId { get; set; }
    public DateTime ExpiresAt { get; set; }
    public decimal AvailableBalance { get; set; }
}
