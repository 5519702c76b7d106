/*
 * Returns the order service intervals that result from starting a service.
 */
namespace TelviDor.Shared.DTO;

public class StartServiceResponse
{
    public IEnumerable<GetOrderServiceItemIntervalDto> Intervals { get; set; }
}
