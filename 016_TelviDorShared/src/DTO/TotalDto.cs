/*
 * Groups the decimal totals of an order: service cost, service total, discount, item total,
 * overall total, and the amount due.
 */
namespace TelviDor.Shared.DTO;

public class TotalDto
{
    public decimal ServiceCost { get; set; }
    public decimal ServiceTotal { get; set; }
    public decimal TotalDiscount { get; set; }
    public decimal Total { get; set; }
    public decimal ItemTotal { get; set; }
    public decimal MustPayedTotal { get; set; }
}
