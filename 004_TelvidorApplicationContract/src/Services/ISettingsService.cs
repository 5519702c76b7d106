/*
 * Declares asynchronous, key-based reads and writes of settings, with separate bool and string
 * accessors.
 */
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISettingsService
    {
        Task<bool> GetBoolAsync(string key);
        Task SetBoolAsync(string key, bool value);
        Task<string> GetStringAsync(string key);
        Task SetStringAsync(string key, string value);
    }
}
