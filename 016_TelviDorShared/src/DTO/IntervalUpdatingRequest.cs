/*
 * Asks to change the intervals of one order for a worker; each entry picks an interval by Id, with
 * a cancel flag and an optional tariff modification.
 */
namespace TelviDor.Shared.DTO;

public class IntervalUpdatingRequest
{
    public int OrderId { get; set; }
    public int WorkerId { get; set; }
    public IEnumerable<IntervalUpdatingDto> Intervals { get; set; }
}

public class IntervalUpdatingDto
{
    public int Id { get; set; }
    public bool IsCanceled { get; set; }
    public int? TariffModificationId { get; set; }
}
