/*
 * Delivery aggregator data shapes: a reply to order creation, a full order detail, a reorder reply
 * and a status-change notice. DeliveryOrderDetailDto is the composite one, holding origin and
 * destination stops with client contact, plus pricing, distance and courier parts. Stage is a
 * plain int in every type here, not an enum.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

/// <summary>
/// DeliveryPrice is decimal here, while DeliveryPricingDto holds its amounts as int, so moving
/// values between the two needs a conversion.
/// </summary>
public class DeliveryOrderCreatedResponse
{
    public int OnlineOrderId { get; set; }
    public string ExternalOrderId { get; set; }
    public string ExternalDisplayId { get; set; }
    public int Stage { get; set; }
    public decimal DeliveryPrice { get; set; }
}

public class DeliveryOrderDetailDto
{
    public int Id { get; set; }
    public string VendorId { get; set; }
    public string Reason { get; set; }
    public int Stage { get; set; }
    public string PaymentType { get; set; }
    public string DisplayId { get; set; }
    public DeliveryAggregatorType AggregatorType { get; set; }
    public DeliveryStopDto Origin { get; set; }
    public DeliveryStopDto Destination { get; set; }
    public DeliveryPricingDto Pricing { get; set; }
    public DeliveryDistanceDto Distance { get; set; }
    public DeliveryCourierDto Courier { get; set; }
}

public class DeliveryStopDto
{
    public string Id { get; set; }
    public string Address { get; set; }
    public string Entrance { get; set; }
    public string DoorPhone { get; set; }
    public string Apartment { get; set; }
    /// <summary>
    /// Nullable, so a stop can leave the floor unset, unlike the string fields beside it.
    /// </summary>
    public int? Floor { get; set; }
    public string Comment { get; set; }
    public DeliveryClientDto Client { get; set; }
}

public class DeliveryClientDto
{
    public string Phone { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// Every amount is an int, and nothing here ties Total to the other parts.
/// </summary>
public class DeliveryPricingDto
{
    public int Total { get; set; }
    public int Products { get; set; }
    public int Order { get; set; }
    public int DeadHead { get; set; }
    public int AdditionalFixedPrice { get; set; }
    public int DoorToDoor { get; set; }
    public int WaitPrice { get; set; }
}

public class DeliveryDistanceDto
{
    public int Order { get; set; }
    public int DeadHead { get; set; }
    public int InitialDeadHeadDistance { get; set; }
}

public class DeliveryReorderResponse
{
    public int Stage { get; set; }
}

/// <summary>
/// Pairs OnlineOrderId, the same key as in DeliveryOrderCreatedResponse, with the new Stage and the
/// aggregator it came from.
/// </summary>
public class DeliveryStatusChangedDto
{
    public int OnlineOrderId { get; set; }
    public int Stage { get; set; }
    public DeliveryAggregatorType AggregatorType { get; set; }
}
