/*
 * Asks to start a service on an order for a worker, with an optional tariff modification and an
 * optional time limit.
 */
namespace TelviDor.Shared.DTO;

public class StartServiceRequest
{
    public int WorkerId { get; set; }
    public int OrderId { get; set; }
    public int ServiceId { get; set; }
    public int? TariffModificationId { get; set; }
    public TimeSpan? TimeLimit { get; set; }
}
