namespace Evnovik.Integration.PlayMobile;

/// <summary>
/// Gateway account for one send: base address, Basic-auth login and password, and the sender name.
/// </summary>
public class PlayMobileConfig
{
    public PlayMobileConfig(string baseUrl, string login, string password, string originator)
    {
        BaseUrl = baseUrl;
        Login = login;
        Password = password;
        Originator = originator;
    }

    public string BaseUrl { get; }
    public string Login { get; }
    public string Password { get; }
    public string Originator { get; }
}
