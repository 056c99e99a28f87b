/*
 * Helpers for ReadFailureReason that buffer a response body into bytes and decode it as trimmed
 * UTF-8 text.
 */
using System.Text;
using Client.Core.Contract;

namespace Client.Core.Failures;

public static partial class ReportedErrorReader
{
    private static async Task<byte[]> ReadBody(Stream stream, CancellationToken cancellationToken)
    {
        await using var buffer = new MemoryStream();
        await stream.CopyToAsync(buffer, cancellationToken);
        return buffer.ToArray();
    }

    private static string DecodeRawBody(byte[] body)
    {
        var rawBody = Encoding.UTF8.GetString(body).Trim();
        // Text longer than MaxRawBodyLength keeps only its first 4,000 characters.
        return rawBody.Length <= MaxRawBodyLength
            ? rawBody
            : rawBody[..MaxRawBodyLength];
    }
}
