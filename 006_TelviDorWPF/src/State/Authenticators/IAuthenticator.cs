/*
 * Declares login by code, which returns a Result wrapping the Account. Logout and a StateChanged
 * event are also exposed.
 */
using TelviDor.Shared.Responses;
using TelviDor.WPF.Models;
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.State.Authenticators
{
    public interface IAuthenticator
    {
        Account CurrentAccount { get; }
        bool IsLoggedIn { get; }
        event Action StateChanged;
        Task<Result<Account>> Login(string code);
        void Logout();
    }
}
