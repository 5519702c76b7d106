/*
 * GetCredentialsAsync builds the Tasnif URL, login and password from the stored settings. It falls
 * back to the built-in constants piece by piece whenever the settings are missing or blank.
 */
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.VCR.Interfaces;
using TelviDor.Shared.Services;

namespace TelviDor.WebApi.Services;

/// <summary>
/// Реализация провайдера учетных данных для Tasnif
/// </summary>
public class TasnifCredentialProvider : ITasnifCredentialProvider
{
    private const string DefaultUrl = "https://tasnif.soliq.uz/api/cl-api/";
    private const string DefaultLogin = "<TASNIF_LOGIN>";
    private const string DefaultPassword = "<TASNIF_PASSWORD>";

    private readonly ITasnifSettingService _tasnifSettingService;

    public TasnifCredentialProvider(ITasnifSettingService tasnifSettingService)
    {
        _tasnifSettingService = tasnifSettingService;
    }

    public async Task<TasnifCredentials> GetCredentialsAsync()
    {
        var settings = await _tasnifSettingService.GetAsync();

        var url = DefaultUrl;
        var login = DefaultLogin;
        var password = DefaultPassword;

        // When no settings exist, all three defaults are returned unchanged.
        if (settings is not null)
        {
            // The URL override is independent of the credentials: a stored URL with an empty login
            // still comes with the default login and password.
            if (!string.IsNullOrWhiteSpace(settings.Url))
                url = settings.Url;

            // Login and password replace the defaults only as a pair; the stored values are
            // decrypted, while the defaults are used as written.
            if (!string.IsNullOrEmpty(settings.Login) && !string.IsNullOrEmpty(settings.Password))
            {
                login = SimpleCrypto.Decrypt(settings.Login);
                password = SimpleCrypto.Decrypt(settings.Password);
            }
        }

        return new TasnifCredentials
        {
            Url = url,
            Login = login,
            Password = password
        };
    }
}
