/*
 * Contract for downloading the last server patch, asking terminals to update and reporting one
 * terminal's update to the panel.
 */
using System.Threading.Tasks;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Services
{
    public interface ITerminalUpdater
    {
        Task<ServerPatchInfo> EnsureLastPatchDownloadedAsync();
        Task RequestUpdateForTerminalsAsync();
        Task NotifyPanelTerminalUpdated(string evnovikId, int patchId);
    }
}
