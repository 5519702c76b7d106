using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// What a delivery aggregator reported about an order: its own ids, stage and comments.
    /// </summary>
    public class DeliveryDetail : BaseEntity
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public DeliveryAggregatorType AggregatorType { get; set; }
        public string ExternalOrderId { get; set; }
        public string ExternalDisplayId { get; set; }
        public int Stage { get; set; }
        public string PaymentType { get; set; }
        public bool ProductPaid { get; set; }
        public string CommentToOrigin { get; set; }
        public string CommentToDestination { get; set; }

        /// <summary>
        /// Whether the aggregator's last stage ended the delivery: canceled by either side,
        /// failed, deleted or fixed for Noor; canceled or failed for Yumio. Other aggregators
        /// have no canceled stage here.
        /// </summary>
        public bool IsCanceledStage() => AggregatorType switch
        {
            DeliveryAggregatorType.Noor => (NoorStage)Stage is NoorStage.Canceled or NoorStage.CanceledByOwner
                or NoorStage.DidNotSucceed or NoorStage.OrderDeletedOnSite or NoorStage.Fixed,
            DeliveryAggregatorType.Yumio => (YumioStage)Stage is YumioStage.Canceled or YumioStage.Failed,
            _ => false
        };
    }
}
