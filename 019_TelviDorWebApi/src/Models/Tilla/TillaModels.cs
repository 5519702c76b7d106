/*
 * Request and response shapes for Tilla lookups, reversals, redemptions and settings.
 */
namespace TelviDor.WebApi.Models.Tilla;

public class TillaLookupRequestDto
{
    public string QrData { get; set; }
    public string CustomerCode { get; set; }
}

public class TillaReverseRequestDto
{
    public string Reason { get; set; }
}

public class TillaSettingsResponseDto
{
    public bool IsEnabled { get; set; }
    public string MerchantInn { get; set; }
    public string BaseUrl { get; set; }
    /// <summary>
    /// Reports only whether an API key is stored, while the save DTO carries the key itself.
    /// </summary>
    public bool HasApiKey { get; set; }
}

public class TillaSettingsSaveDto
{
    public bool IsEnabled { get; set; }
    public string MerchantInn { get; set; }
    public string BaseUrl { get; set; }
    public string ApiKey { get; set; }
}

public class TillaRedeemRequestDto
{
    public int OrderId { get; set; }
    public string QrData { get; set; }
    public string CustomerCode { get; set; }
    /// <summary>
    /// Number of points to redeem against the order given by OrderId.
    /// </summary>
    public int Points { get; set; }
}
