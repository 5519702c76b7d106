/*
 * Mutable result holder with four nullable string properties for a loyalty card binding.
 */
namespace TelviDor.WebApi.Services.Loyalty;

public class LoyaltyBindCardResultDto
{
    public string? CustomerId { get; set; }
    public string? Phone { get; set; }
    public string? CardNumber { get; set; }
    public string? PreviousCardNumber { get; set; }
}
