/*
 * Works out where terminal update zips and the version marker live on disk. The root comes from
 * Updates:RootPath, or else an Updates folder under the content root; it is made absolute and
 * created in the constructor. Each sanitized version gets its own subfolder holding update.zip,
 * while latest.version sits directly in the root. TerminalUpdater checks PatchExists, builds the
 * zip path to download into, then records the version with SaveVersionInfo.
 */
using System.IO;
using TelviDor.Shared.DTO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services
{
    public class UpdateStorageService : IUpdateStorageService
    {
        private readonly string _rootPath;
        private readonly ILogger<UpdateStorageService> _logger;

        private const string ZipFileName = "update.zip";
        private const string VersionFileName = "latest.version";

        public UpdateStorageService(
            IConfiguration configuration,
             IHostEnvironment env,
             ILogger<UpdateStorageService> logger)
        {
            _logger = logger;


            // Берём путь из конфигурации, но если нет — default в ContentRoot
            var basePath = configuration["Updates:RootPath"];
            if (string.IsNullOrWhiteSpace(basePath))
            {
                basePath = Path.Combine(env.ContentRootPath, "Updates"); // fallback
            }

            // GetFullPath resolves a relative configured path against the process's current
            // directory.
            _rootPath = Path.GetFullPath(basePath);
            Directory.CreateDirectory(_rootPath);

            _logger.LogInformation("Update storage root path: {Path}", _rootPath);
        }

        public string GetTerminalFolder()
        {
            return _rootPath;
        }

        /// <summary>
        /// For example, version "1.2/3 " becomes folder "1.2_3" under the root.
        /// </summary>
        public string GetTerminalVersionFolder(string version)
        {
            var root = GetTerminalFolder();
            var name = Sanitize(version);
            return Path.Combine(root, name);
        }

        public string GetTerminalZipPath(string version)
        {
            var versionFolder = GetTerminalVersionFolder(version);
            return Path.Combine(versionFolder, ZipFileName);
        }

        public string GetTerminalVersionInfoPath()
        {
            var root = GetTerminalFolder();
            return Path.Combine(root, VersionFileName);
        }

        /// <summary>
        /// Only the presence of the zip is checked, not its size or contents.
        /// </summary>
        public bool PatchExists(string version)
        {
            var path = GetTerminalZipPath(version);
            return File.Exists(path);
        }

        public void SaveVersionInfo(string version)
        {
            try
            {
                var patchInfoFolder = GetTerminalFolder();
                // The root is re-created in case it was removed after startup.
                Directory.CreateDirectory(patchInfoFolder);
                var path = GetTerminalVersionInfoPath();
                // WriteAllText overwrites the file, so the marker holds only the most recently
                // saved version.
                File.WriteAllText(path, version);

                _logger.LogInformation("Saved version info for terminal {TerminalKey}", version);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Error saving version info for terminal");
                throw;
            }
        }

        /// <summary>
        /// Each character that is invalid in a file name on the current platform becomes '_', then
        /// surrounding whitespace is trimmed.
        /// </summary>
        private static string Sanitize(string value)
        {
            foreach (var ch in Path.GetInvalidFileNameChars())
            {
                value = value.Replace(ch, '_');
            }
            // уберём потенциальные //\\ и пробелы
            return value.Trim();
        }
    }
}
