/*
 * Streams an HTTP download into a file or stream, with optional progress from 0 to 1.
 * DownloadNewFiles builds its own HttpClient with a 120-second timeout, creates or truncates the
 * target file, calls DownloadAsync, and returns false on any exception. DownloadAsync throws on a
 * non-success status. It then copies the body in one call, or in 80 KB chunks with a report after
 * each when both a progress sink and the content length are present.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static System.TimeSpan;

namespace TelviDor.Shared.Extensions
{
    public static class HttpClientExtensions
    {
        public static async Task<bool> DownloadNewFiles(string downloadUrl, string to, IProgress<float> progress = null)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = FromSeconds(120);
                using var fileStream = File.Create(to);

                await DownloadAsync(client, downloadUrl, fileStream, progress);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task DownloadAsync(
            this HttpClient client,
            string requestUri,
            Stream destination,
            IProgress<float> progress = null,
            CancellationToken cancellationToken = default)
        {
            // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
            // rather than buffered in memory first.
            using var response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            long? contentLength = response.Content.Headers.ContentLength;

            using var download = await response.Content.ReadAsStreamAsync();
            if (progress == null || !contentLength.HasValue)
            {
                await download.CopyToAsync(destination, 81920, cancellationToken);
                return;
            }

            var buffer = new byte[81920];
            long totalRead = 0;
            int read;
            while ((read = await download.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) != 0)
            {
                await destination.WriteAsync(buffer, 0, read, cancellationToken);
                totalRead += read;
                // Example: 81920 of 327680 bytes read reports 0.25.
                progress.Report((float)totalRead / contentLength.Value);
            }

            progress.Report(1);
        }
    }
}
