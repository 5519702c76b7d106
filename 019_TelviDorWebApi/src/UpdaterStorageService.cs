/*
 * Maps updater package versions to paths under a root taken from Updates:UpdaterRootPath, or else
 * an UpdaterStorage folder under the content root, created at construction. Each version's
 * updater.zip sits in its own subfolder, latest.version in the root records the current version,
 * and GetClientRelativeUrl builds the matching download URL.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System.IO;
using TelviDor.WebApi.Services;

public class UpdaterStorageService : IUpdaterStorageService
{
    private readonly string _rootPath;
    private const string UpdaterZipName = "updater.zip";
    private const string LatestVersionFileName = "latest.version";

    public UpdaterStorageService(IConfiguration config, IHostEnvironment env)
    {
        var basePath = config["Updates:UpdaterRootPath"];
        if (string.IsNullOrWhiteSpace(basePath))
            basePath = Path.Combine(env.ContentRootPath, "UpdaterStorage");

        _rootPath = Path.GetFullPath(basePath);
        Directory.CreateDirectory(_rootPath);
    }

    /// <summary>
    /// The version string is used as the folder name exactly as given.
    /// </summary>
    public string GetUpdaterFolder(string version) =>
        Path.Combine(_rootPath, version);

    /// <summary>
    /// Returns the path of the updater.zip archive inside the version folder.
    /// </summary>
    public string GetUpdaterExePath(string version) =>
        Path.Combine(GetUpdaterFolder(version), UpdaterZipName);

    public string GetLatestVersionFilePath() =>
        Path.Combine(_rootPath, LatestVersionFileName);

    /// <summary>
    /// Returns null when the marker file is missing or holds only whitespace; trimming drops a
    /// trailing newline.
    /// </summary>
    public string? GetLatestVersion()
    {
        var path = GetLatestVersionFilePath();
        if (!File.Exists(path)) return null;

        var v = File.ReadAllText(path).Trim();
        return string.IsNullOrWhiteSpace(v) ? null : v;
    }

    public void SaveLatestVersion(string version)
    {
        File.WriteAllText(GetLatestVersionFilePath(), version);
    }

    public bool UpdaterExists(string version) => File.Exists(GetUpdaterExePath(version));

    /// <summary>
    /// Built from the version alone, without checking that the zip exists.
    /// </summary>
    public string GetClientRelativeUrl(string version) =>
        $"/files/updater/{version}/updater.zip";
}
