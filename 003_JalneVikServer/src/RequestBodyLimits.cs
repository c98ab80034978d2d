using Microsoft.AspNetCore.Http;

namespace JalneVik.Server;

/// <summary>
/// Hard caps on the size of the binary request bodies the server buffers in memory.
/// These bodies are read in full, so they are bounded explicitly.
/// </summary>
internal static class RequestBodyLimits
{
    /// <summary>
    /// Branding upload limit.
    /// </summary>
    public const int MaxBrandingBytes = 5 * 1024 * 1024;

    /// <summary>
    /// Image upload limit.
    /// </summary>
    public const int MaxImageBytes = 10 * 1024 * 1024;

    /// <summary>
    /// Reads the request body into memory, returning null instead of the bytes when the body
    /// exceeds <paramref name="maxBytes"/>. The Content-Length header is checked first so an
    /// honest oversized request is rejected without being buffered; the running total check
    /// covers requests that lie about (or omit) their length.
    /// </summary>
    public static async Task<(byte[]? Bytes, bool TooLarge)> ReadBoundedBytesAsync(
        HttpRequest request, int maxBytes)
    {
        if (request.ContentLength is { } declared && declared > maxBytes)
            return (null, true);

        using var ms = new MemoryStream();
        var buffer = new byte[81920];
        int total = 0;
        while (true)
        {
            // Reads at most one byte past the remaining allowance, so an oversized body is caught
            // after one extra byte. With maxBytes 10 and total 10, want is 1.
            int want = Math.Min(buffer.Length, maxBytes - total + 1);
            int read = await request.Body.ReadAsync(buffer.AsMemory(0, want));
            // A read of 0 marks the end of the body.
            if (read <= 0) break;

            total += read;
            if (total > maxBytes)
                return (null, true);

            ms.Write(buffer, 0, read);
        }

        // An empty body yields an empty array, not null, with TooLarge false.
        return (ms.ToArray(), false);
    }
}
