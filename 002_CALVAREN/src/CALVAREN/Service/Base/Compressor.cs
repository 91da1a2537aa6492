using System.IO;
using System.IO.Compression;
using System.Text;

namespace CALVAREN.Service.Base
{
    /// <summary>
    /// Compresses (using GZip) and decompresses (also using GZip) strings to or from a base64 string for efficient transmit between servers.
    /// Method described here was chosen based on fastest performance by using the gzip algorithm.
    /// See https://stackoverflow.com/questions/7343465/compression-decompression-string-with-c-sharp
    /// </summary>
    internal static class Compressor
    {
        /// <summary>
        /// Compresses a string using GZip
        /// </summary>
        /// <param name="data2Compress"></param>
        public static string CompressString(string data2Compress)
        {
           // Input is encoded as UTF-8 before compressing; DecompressString decodes it with the
           // same encoding.
           using var sourceStream = new MemoryStream(Encoding.UTF8.GetBytes(data2Compress));
           using var targetStream = new MemoryStream();
           
           // The gzip stream must be disposed before targetStream is read; otherwise its final
           // block and trailer are missing.
           using (var gzipStream = new GZipStream(targetStream, CompressionMode.Compress))
              sourceStream.CopyTo(gzipStream);

           // ToArray still works on the MemoryStream after the gzip stream has disposed it.
           return System.Convert.ToBase64String(targetStream.ToArray());
        }

        /// <summary>
        /// Decompresses a string using GZip
        /// </summary>
        /// <param name="data2Decompress"></param>
        public static string DecompressString(string data2Decompress)
        {
           using var sourceStream = new MemoryStream(System.Convert.FromBase64String(data2Decompress));
           using var targetStream = new MemoryStream();
           // Invalid base64 throws in FromBase64String; data that is not gzip throws when CopyTo
           // reads it.
           using var gzipStream = new GZipStream(sourceStream, CompressionMode.Decompress);
           gzipStream.CopyTo(targetStream);
           
           return Encoding.UTF8.GetString(targetStream.ToArray());
        }

        /// <summary>
        /// Decompress a string and output a memory stream
        /// </summary>
        /// <param name="data2Decompress"></param>
        public static MemoryStream DecompressStringToStream(string data2Decompress)
        {
           // The target is not in a using block because the caller owns it and must dispose it.
           var targetStream = new MemoryStream();
           using var sourceStream = new MemoryStream(System.Convert.FromBase64String(data2Decompress));
           using var gzipStream = new GZipStream(sourceStream, CompressionMode.Decompress);
               
           gzipStream.CopyTo(targetStream);
           // The position is rewound so the caller reads from the start rather than from the end
           // of the stream.
           targetStream.Seek(0, SeekOrigin.Begin);
           return targetStream;
        }
    }
}
