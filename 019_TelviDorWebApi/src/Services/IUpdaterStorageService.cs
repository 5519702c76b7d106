/*
 * Contract for updater storage per version: the folder and executable paths, the latest-version
 * file and its value, an existence check and the relative URL handed to clients.
 */
namespace TelviDor.WebApi.Services
{
    public interface IUpdaterStorageService
    {
        string GetUpdaterFolder(string version);
        string GetUpdaterExePath(string version);
        string GetLatestVersionFilePath();
        string GetLatestVersion();
        void SaveLatestVersion(string version);
        bool UpdaterExists(string version);
        string GetClientRelativeUrl(string version);
    }
}
