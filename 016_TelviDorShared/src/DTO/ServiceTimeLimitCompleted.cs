/*
 * Names the table and the order whose service time limit was reached.
 */
namespace TelviDor.Shared.DTO;

public class ServiceTimeLimitCompleted
{
    public int TableId { get; set; }
    public int OrderId { get; set; }
}
