/*
 * Carries a Tasnif endpoint URL, login and password, handed out asynchronously by an
 * ITasnifCredentialProvider.
 */
namespace TelviDor.Shared.Services
{
    public class TasnifCredentials
    {
        public string Url { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }

    public interface ITasnifCredentialProvider
    {
        Task<TasnifCredentials> GetCredentialsAsync();
    }
}
