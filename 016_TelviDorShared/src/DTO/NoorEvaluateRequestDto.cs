/*
 * Requests a delivery price evaluation by order id or by address.
 */
namespace TelviDor.Shared.DTO
{
    public class NoorEvaluateRequestDto
    {
        public int? OrderId { get; set; }

        public NoorEvalRequestAddress AddressData { get; set; }
        /// <summary>
        /// True only for a positive order id with no latitude: OrderId 5 with Latitude null gives
        /// true, and Latitude 41.3 gives false.
        /// </summary>
        public bool UseDatabase => (OrderId ?? 0) > 0 && (AddressData?.Latitude ?? 0d) == 0d;
        public DeliveryAggregatorDto DeliveryAggregator { get; set; }
    }
}
