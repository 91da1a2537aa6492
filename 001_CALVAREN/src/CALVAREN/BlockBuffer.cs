/*
 * Collects bytes into a fixed-size buffer and passes them to the transform's isg, which writes
 * into the caller's output array. WriteByte flushes when the buffer becomes full. WriteBytes tops
 * up the buffer, flushes it, sends whole buffer-length runs straight from input, and keeps the
 * tail. BufferedCount carries partial data between calls.
 */
namespace CALVAREN
{
    public sealed class BlockBuffer
    {
        internal byte[] Buffer;
        internal int BufferedCount;
        internal BlockTransform Transform;
        public BlockBuffer(BlockTransform transform, int bufferSize)
        {
            Transform = transform;
            // The buffer size must be a whole multiple of transform.affd(), or the constructor
            // throws.
            if (bufferSize % transform.affd() != 0) {
                throw new System.ArgumentException(ResourceStrings.hjs(-994623149));
            }
            Buffer = new byte[bufferSize];
        }

        public int WriteByte(byte value, byte[] output, int outputOffset)
        {
            int written = 0;
            byte[] buffer = Buffer;
            int index;
            // Stores at the old count, then advances it.
            BufferedCount = (index=BufferedCount)+1;
            buffer[index] = value;
            if (BufferedCount == Buffer.Length) {
                written = Transform.isg(Buffer, 0, Buffer.Length, output, outputOffset);
                BufferedCount = 0;
            }
            return written;
        }

        public int WriteBytes(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            if (count < 0) {
                throw new System.ArgumentException(ResourceStrings.hjs(-995086828));
            }
            int written = 0;
            // Greater-or-equal: input that exactly fills the buffer is flushed at once, so after
            // this call BufferedCount stays below Buffer.Length.
            int free = Buffer.Length - BufferedCount;
            if (count >= free) {
                System.Array.Copy(input, inputOffset, Buffer, BufferedCount, free);
                written += Transform.isg(Buffer, 0, Buffer.Length, output, outputOffset);
                BufferedCount = 0;
                count -= free;
                inputOffset += free;
                // Moves past the flushed output, so the direct transform does not overwrite it.
                outputOffset += written;
                // Example: with a 16-byte buffer and 40 bytes left, 32 go straight to isg and 8
                // are buffered.
                int blockBytes = count - (count % Buffer.Length);
                written += Transform.isg(input, inputOffset, blockBytes, output, outputOffset);
                count -= blockBytes;
                inputOffset += blockBytes;
            }
            if (count != 0) {
                System.Array.Copy(input, inputOffset, Buffer, BufferedCount, count);
                BufferedCount += count;
            }
            return written;
        }

    }

}
