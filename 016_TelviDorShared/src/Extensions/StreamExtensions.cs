/*
 * Copies one stream into another in fixed-size chunks and reports the running byte total after
 * each write. Arguments are checked first, then the loop reads and writes until the source returns
 * zero bytes.
 */
namespace TelviDor.Shared.Extensions;

public static class StreamExtensions
{
    public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<long> progress = null, CancellationToken cancellationToken = default(CancellationToken))
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        if (!source.CanRead)
        {
            throw new ArgumentException("Has to be readable", nameof(source));
        }

        if (destination == null)
        {
            throw new ArgumentNullException(nameof(destination));
        }

        if (!destination.CanWrite)
        {
            throw new ArgumentException("Has to be writable", nameof(destination));
        }

        // Zero passes this check; only negative sizes throw.
        if (bufferSize < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(bufferSize));
        }

        var buffer = new byte[bufferSize];
        long totalBytesRead = 0;
        int bytesRead;
        // A zero-byte read marks end of source; ConfigureAwait(false) keeps continuations off any
        // captured context.
        while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
        {
            await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
            totalBytesRead += bytesRead;
            // Reports the cumulative count: 10000 bytes through a 4096 buffer, each read full,
            // reports 4096, 8192, 10000.
            progress?.Report(totalBytesRead);
        }
    }
}
