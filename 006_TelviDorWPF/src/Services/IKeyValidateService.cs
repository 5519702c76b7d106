/*
 * Declares an asynchronous key check whose outcome is also exposed as state.
 */
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.Services
{
    public interface IKeyValidateService
    {
        event Action<bool> KeyChecked;
        bool IsValid { get; }
        Task<bool> StartCheckKey();
    }
}
