using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Colours an order type is shown with on the kitchen and distribution screens.
    /// </summary>
    public class KitchenAndDistributionUISetting : BaseEntity
    {
        public OrderType OrderType { get; set; }
        public string OrderTypeBackgroundColorInKitchenView { get; set; }
        public string OrderTypeTextColorInKitchenView { get; set; }
        public string OrderTypeBackgroundColorInDistributionView { get; set; }
        public string OrderTypeTextColorInDistributionView { get; set; }
    }
}
