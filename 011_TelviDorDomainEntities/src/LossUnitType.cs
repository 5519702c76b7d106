/*
 * Says whether a loss value is a percent (0) or an amount (1).
 */
namespace TelviDor.Domain.Entities;

public enum LossUnitType
{
    Percent = 0,
    Amount = 1
}
