/*
 * Payload of the QR payment call, holding two plain strings: Url and Link.
 */
namespace Evnovik.Integration.Panel.Models;

public class QrPaymentResponse
{
    public string Url { get; set; }
    public string Link { get; set; }
}
