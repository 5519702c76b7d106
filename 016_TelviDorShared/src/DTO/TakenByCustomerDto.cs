/*
 * Names by id the order that the customer has taken.
 */
namespace TelviDor.Shared.DTO;

public class TakenByCustomerDto
{
    public int OrderId { get; set; }
}
