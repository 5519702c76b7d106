/*
 * Lookup input: the merchant INN plus the customer identifier.
 */
namespace Evnovik.Integration.Tilla.Models;

public class TillaLookupRequest
{
    public string? MerchantInn { get; set; }
    public TillaCustomerIdentifier? Customer { get; set; }
}
