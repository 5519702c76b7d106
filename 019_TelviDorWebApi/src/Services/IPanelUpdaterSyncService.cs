/*
 * Contract for making sure the latest updater is downloaded and for checking whether a version
 * newer than the given one exists.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IPanelUpdaterSyncService
    {
        Task<UpdaterInfo> EnsureLatestUpdaterDownloadedAsync();
        Task<bool> IsNewVersionAvailable(string version);
    }
}
