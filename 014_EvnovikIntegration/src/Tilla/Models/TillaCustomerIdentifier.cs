/*
 * Identifies a customer by scanned QR data, by a code, or by both.
 */
namespace Evnovik.Integration.Tilla.Models;

public class TillaCustomerIdentifier
{
    public string? QrData { get; set; }
    public string? Code { get; set; }
}
