/*
 * Request to evaluate a delivery for an order or an address through a delivery aggregator,
 * optionally with coordinates.
 */
namespace TelviDor.Shared.DTO;

public class YumioEvaluateRequestDto
{
    public int? OrderId { get; set; }
    public string CustomerAddress { get; set; }
    public string Latitude { get; set; }
    public string Longitude { get; set; }
    public DeliveryAggregatorDto DeliveryAggregator { get; set; }
    /// <summary>
    /// True when OrderId has a positive value and Latitude is null or blank; Longitude is not
    /// checked. For example, OrderId 5 with a null Latitude gives true, while a null or zero
    /// OrderId gives false.
    /// </summary>
    public bool UseDatabase => OrderId is > 0 && string.IsNullOrWhiteSpace(Latitude);
}
