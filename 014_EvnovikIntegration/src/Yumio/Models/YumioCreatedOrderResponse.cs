/*
 * Payload of a created or updated Yumio order, read from the envelope's Value: ids, status, order
 * number, totals including delivery, and a numeric stage.
 */
namespace Evnovik.Integration.Yumio.Models
{
    public class YumioCreatedOrderResponse
    {
        public int OnlineOrderId { get; set; }
        public string ExternalId { get; set; } = null!;
        public string OrderUuid { get; set; } = null!;
        public string Status { get; set; } = null!;
        public string YumioOrderNumber { get; set; } = null!;

        public decimal TotalSum { get; set; }
        public decimal DeliveryPrice { get; set; }

        public int Stage { get; set; }
    }
}
