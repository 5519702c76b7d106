/*
 * Contract for a product modifier line: its product modifier id, name, amount and two display
 * flags.
 */
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IModifier
    {
        int ProductModifierId { get; set; }
        string Name { get; set; }
        decimal Amount { get; set; }
        bool HideIfDefault { get; set; }
        bool HideAmount { get; set; }
    }
}
