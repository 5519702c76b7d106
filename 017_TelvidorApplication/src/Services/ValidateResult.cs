/*
 * Carries the validated order and resolved current shift from Validate to Cancel.
 */
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Services
{
    internal class ValidateResult
    {
        public Order Order { get; set; }
        public int? WorkerShiftId { get; set; }
        public bool IsClosed { get; set; }
    }
}
