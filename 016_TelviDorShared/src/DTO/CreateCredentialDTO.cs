/*
 * Holds a login and password pair as two settable strings.
 */
namespace TelviDor.Shared.DTO
{
    public class CreateCredentialDTO
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
