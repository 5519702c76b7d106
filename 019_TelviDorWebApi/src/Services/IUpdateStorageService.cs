/*
 * Contract for locating terminal update patches per version: the folder, zip path and version info
 * file, an existence check and saving the version info.
 */
namespace TelviDor.WebApi.Services
{
    public interface IUpdateStorageService
    {
        string GetTerminalVersionFolder(string version);
        string GetTerminalZipPath(string version);
        string GetTerminalVersionInfoPath();
        bool PatchExists(string version);
        void SaveVersionInfo(string version);
    }
}
