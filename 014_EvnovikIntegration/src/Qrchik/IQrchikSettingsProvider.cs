namespace Evnovik.Integration.Qrchik;

/// <summary>
/// Supplies the current Qrchik settings; null when none are stored.
/// </summary>
public interface IQrchikSettingsProvider
{
    Task<QrchikSettings?> GetSettingsAsync(CancellationToken ct = default);
}
