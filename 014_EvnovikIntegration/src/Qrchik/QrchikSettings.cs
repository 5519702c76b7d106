/*
 * Connection settings for the external service. HTTP calls need IsActive and a non-blank HostUrl,
 * and a PrechequeTimeout of 0 or -5 falls back to 10 seconds while 30 stays 30.
 */
namespace Evnovik.Integration.Qrchik;

public class QrchikSettings
{
    public string WebSocketUrl { get; set; }

    public string HostUrl { get; set; }

    public string Token { get; set; }

    public string OrgId { get; set; }

    public bool IsActive { get; set; }

    public int PrechequeTimeout { get; set; }

    public bool IsConfigured => IsActive && !string.IsNullOrWhiteSpace(HostUrl);
    
    public bool IsWebSocketConfigured => IsActive && !string.IsNullOrWhiteSpace(WebSocketUrl);
    
    public int GetTimeoutSeconds() => PrechequeTimeout <= 0 ? 10 : PrechequeTimeout;
}
