/*
 * Runs an asynchronous check for a newer version of the application.
 */
using System.Threading.Tasks;

namespace TelviDor.WPF.Services
{
    public interface IApplicationUpdateService
    {
        Task CheckForUpdate();
    }
}
