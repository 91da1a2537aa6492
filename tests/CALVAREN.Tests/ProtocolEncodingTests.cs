/*
 * Checks that Compressor turns a string, including non-ASCII letters, into a different packed text
 * and back unchanged, and that unpacking input that is not compressed data throws.
 */
using System;
using CALVAREN.Service.Base;
using Xunit;

namespace CALVAREN.Tests
{
    public class ProtocolEncodingTests
    {
        [Fact]
        public void CompressedPayloadComesBackWhole()
        {
            const string xml = "<NewDataSet><Table><id>1001</id><name>Åsa Öberg</name></Table></NewDataSet>";
            string packed = Compressor.CompressString(xml);

            Assert.NotEqual(xml, packed);
            Assert.Equal(xml, Compressor.DecompressString(packed));
            using var stream = Compressor.DecompressStringToStream(packed);
            // The stream must come back rewound, so a reader starts at its first byte.
            Assert.Equal(0, stream.Position);
        }

        [Fact]
        public void PayloadThatIsNotGzipIsRefused()
        {
            // The three bytes are valid Base64, so any failure comes from the decompression step.
            Assert.ThrowsAny<Exception>(() => Compressor.DecompressString(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }
    }
}
