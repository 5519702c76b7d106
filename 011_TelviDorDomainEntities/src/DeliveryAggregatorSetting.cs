using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Whether orders may be handed to one delivery service (one row per service).
    /// </summary>
    public class DeliveryAggregatorSetting : BaseEntity
    {
        public DeliveryAggregatorType Type { get; set; }
        public bool IsEnabled { get; set; }
    }
}
