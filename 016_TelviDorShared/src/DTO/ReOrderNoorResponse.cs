/*
 * Returns the aggregator stage after a delivery is re-ordered.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class ReOrderNoorResponse
    {
        public NoorStage Stage { get; set; }
    }
}
