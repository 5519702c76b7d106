/*
 * Carries one row of a call-center order list: customer phone and address, total, status, external
 * payment state, an optional courier held as the nested CallCenterCourierDto, and the food point.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class CallCenterFilteredOrderDto
{
    public int EvnovikOrderId { get; set; }
    public int OrderId { get; set; }
    public string OrderNumber { get; set; }
    public string CustomerPhoneNumber { get; set; }
    public string CustomerAddress { get; set; }
    public decimal Total { get; set; }
    public int OrderStatus { get; set; }
    public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
    public DateTime OrderCreatedAt { get; set; }
    public CallCenterCourierDto Courier { get; set; }
    /// <summary>
    /// Computed on each read, so it is true only while ExternalPaymentStatus equals Paid and
    /// follows any later change to that property.
    /// </summary>
    public bool CanSendQuavonoSms => ExternalPaymentStatus == ExternalPaymentStatus.Paid;
    public string FoodPoint { get; set; }
}

public class CallCenterCourierDto
{
    public int Id { get; set; }
    public string Name { get; set; }
}
