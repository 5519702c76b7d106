/*
 * Downloads a remote image into local kiosk media storage, naming the file by a hash so that a
 * later request reuses the stored copy. DownloadAsync builds the file name from the hash and the
 * URL's extension. It asks the media service for an existing file and downloads and saves through
 * that service only when none is found. Any exception is logged and reported as a null result.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.Kiosk
{
    public class KioskImageDownloader
    {
        private readonly IKioskMediaService _kioskMediaService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<KioskImageDownloader> _logger;

        public KioskImageDownloader(
            IKioskMediaService kioskMediaService,
            IHttpClientFactory httpClientFactory,
            ILogger<KioskImageDownloader> logger)
        {
            _kioskMediaService = kioskMediaService;
            _httpClientFactory = httpClientFactory;
            _logger = logger;
        }

        /// <summary>
        /// Returns null for a blank URL or after any exception; otherwise returns the local path
        /// and the hash used in the file name. The folder is passed unchanged to both FindFile and
        /// SaveFile.
        /// </summary>
        public async Task<(string LocalPath, string Hash)?> DownloadAsync(string remoteUrl, string remoteHash, string folder = null)
        {
            if (string.IsNullOrWhiteSpace(remoteUrl)) return null;

            try
            {
                var uri = new Uri(remoteUrl);
                var extension = Path.GetExtension(uri.AbsolutePath);
                if (string.IsNullOrWhiteSpace(extension)) extension = ".jpg";

                // Without a supplied hash, the SHA-256 of the URL text is used, so the same URL
                // always maps to the same file name. An existing copy is then reused even if the
                // remote content changes.
                var hash = string.IsNullOrWhiteSpace(remoteHash)
                    ? ComputeHash(System.Text.Encoding.UTF8.GetBytes(remoteUrl))
                    : remoteHash;

                var fileName = $"{hash}{extension}";

                var existing = _kioskMediaService.FindFile(fileName, folder);
                if (existing != null)
                {
                    return (existing, hash);
                }

                using var httpClient = _httpClientFactory.CreateClient();
                var bytes = await httpClient.GetByteArrayAsync(uri);
                var localPath = _kioskMediaService.SaveFile(bytes, fileName, folder);

                return (localPath, hash);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to download kiosk image {Url}", remoteUrl);
                return null;
            }
        }

        /// <summary>
        /// Produces the SHA-256 digest as 64 lowercase hex characters, with BitConverter's dashes
        /// removed.
        /// </summary>
        private static string ComputeHash(byte[] bytes)
        {
            using var sha256 = SHA256.Create();
            var hash = sha256.ComputeHash(bytes);
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
