/*
 * Sets a TimeSpan time limit on the order named by OrderId.
 */
namespace TelviDor.Shared.DTO;

public class TimeLimitRequest
{
    public int OrderId { get; set; }
    public TimeSpan TimeLimit { get; set; }
}
