/*
 * Converts between text and Base64-encoded GZip data using UTF-8. Compress goes from text to
 * bytes, gzip and then Base64. Decompress reverses it, and DecompressToStream returns the
 * decompressed bytes as a stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

internal static class CompressionHelper
{
    public static string Compress(string text) {

        using (MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(text))) {
            using (MemoryStream output = new MemoryStream()) {
                // The gzip stream must be disposed before output.ToArray runs so its final block
                // and trailer are written; reading output inside this using would give truncated
                // data.
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress)) {
                    input.CopyTo(gzip);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }

    public static string Decompress(string compressedText) {

        using (MemoryStream input = new MemoryStream(Convert.FromBase64String(compressedText))) {
            using (MemoryStream output = new MemoryStream()) {
                using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress)) {
                    gzip.CopyTo(output);
                }
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }

    public static MemoryStream DecompressToStream(string compressedText) {

        // Not in a using block because the caller owns and disposes it; it is rewound to position
        // 0 so reading starts at the first byte.
        MemoryStream output = new MemoryStream();

        using (MemoryStream input = new MemoryStream(Convert.FromBase64String(compressedText))) {
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress)) {
                gzip.CopyTo(output);
            }
        }

        output.Seek(0L, SeekOrigin.Begin);
        return output;
    }
}
