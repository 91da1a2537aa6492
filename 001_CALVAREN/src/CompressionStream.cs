/*
 * Presents DeflateCore as a forward-only System.IO.Stream that works in the CompressionMode given
 * at construction. All constructors chain to the four-argument one, which builds the single Core.
 * Reads, writes, flushes, codec and buffer settings and the byte counters all pass through to
 * Core. A disposed flag guards most members after Dispose, and the static helpers process a whole
 * string or byte array through a MemoryStream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

[ComVisible(true)]
public sealed class CompressionStream : System.IO.Stream {
    internal DeflateCore Core;
    /// <summary>
    /// Once this is true, Read, Write, Flush, CanRead, CanWrite and both setters throw
    /// ObjectDisposedException, while the codec, buffer size, total and Position getters still
    /// answer.
    /// </summary>
    private bool disposed;

    public CompressionStream(System.IO.Stream stream, CompressionMode mode) : this(stream, mode, CompressionLevel.Default, false) {}

    public CompressionStream(System.IO.Stream stream, CompressionMode mode, CompressionLevel level) : this(stream, mode, level, false) {}

    public CompressionStream(System.IO.Stream stream, CompressionMode mode, bool leaveOpen) : this(stream, mode, CompressionLevel.Default, leaveOpen) {}

    /// <summary>
    /// Passes StreamBufferSize.Zlib to the engine along with the caller's mode, level and
    /// leaveOpen.
    /// </summary>
    public CompressionStream(System.IO.Stream stream, CompressionMode mode, CompressionLevel level, bool leaveOpen) {
        this.Core = new DeflateCore(stream, mode, level, StreamBufferSize.Zlib, leaveOpen);
    }

    public CompressionTable GetCodec() {
        return this.Core.ajlw;
    }

    public void SetCodec(CompressionTable codec) {
        if (this.disposed)
            throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
        this.Core.ajlw = codec;
    }

    public int GetBufferSize() {
        return this.Core.ajmc;
    }

    /// <summary>
    /// A new size is accepted only while Core.ajmb is null and only if it is at least 1024. For
    /// example, 512 throws a StreamException formatted with 512 and 1024, while 1024 is stored.
    /// </summary>
    public void SetBufferSize(int size) {
        if (this.disposed)
            throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
        if (this.Core.ajmb != null)
            throw new StreamException(ResourceStrings.hjs(-995006078));
        if (size < 1024)
            throw new StreamException(string.Format(ResourceStrings.hjs(-995006021), size, 1024));
        this.Core.ajmc = size;
    }

    public long GetTotalIn() {
        return this.Core.ajlu.abzn;
    }

    public long GetTotalOut() {
        return this.Core.ajlu.abzr;
    }

    /// <summary>
    /// Core is closed only when disposing is true, not on the finalizer path. base.Dispose runs in
    /// finally even if Close throws, but disposed then stays false, so a later call tries Close
    /// again.
    /// </summary>
    protected override void Dispose(bool disposing) {
        try {
            if (!this.disposed) {
                if (disposing && this.Core != null)
                    this.Core.Close();
                this.disposed = true;
            }
        } finally {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Reports the capability of Core.ajme, and throws rather than returning false after disposal.
    /// </summary>
    public override bool CanRead {
        get {
            if (this.disposed)
                throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
            return this.Core.ajme.CanRead;
        }
    }

    public override bool CanSeek {
        get {
            return false;
        }
    }

    public override bool CanWrite {
        get {
            if (this.disposed)
                throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
            return this.Core.ajme.CanWrite;
        }
    }

    public override void Flush() {
        if (this.disposed)
            throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
        this.Core.Flush();
    }

    /// <summary>
    /// Length, Seek, SetLength and the Position setter all throw NotSupportedException.
    /// </summary>
    public override long Length {
        get {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Chooses the counter by Core.ajlv: Writer gives abzr, as GetTotalOut does, Reader gives abzn,
    /// as GetTotalIn does, and any other value gives 0.
    /// </summary>
    public override long Position {
        get {
            if (this.Core.ajlv == DeflateCore.PositionSource.Writer)
                return this.Core.ajlu.abzr;
            if (this.Core.ajlv == DeflateCore.PositionSource.Reader)
                return this.Core.ajlu.abzn;
            return 0L;
        }
        set {
            throw new System.NotSupportedException();
        }
    }

    public override int Read(byte[] buffer, int offset, int count) {
        if (this.disposed)
            throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
        return this.Core.Read(buffer, offset, count);
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin) {
        throw new System.NotSupportedException();
    }

    public override void SetLength(long value) {
        throw new System.NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count) {
        if (this.disposed)
            throw new System.ObjectDisposedException(ResourceStrings.hjs(-995008150));
        this.Core.Write(buffer, offset, count);
    }

    /// <summary>
    /// Compresses at BestCompression via DeflateCore.ajmu, then copies the MemoryStream's bytes out
    /// with ToArray before the using block disposes it.
    /// </summary>
    public static byte[] CompressString(string text) {
        using (var output = new System.IO.MemoryStream()) {
            System.IO.Stream compressor = new CompressionStream(output, CompressionMode.Compress, CompressionLevel.BestCompression);
            DeflateCore.ajmu(text, compressor);
            return output.ToArray();
        }
    }

    public static byte[] CompressBytes(byte[] data) {
        using (var output = new System.IO.MemoryStream()) {
            System.IO.Stream compressor = new CompressionStream(output, CompressionMode.Compress, CompressionLevel.BestCompression);
            DeflateCore.ajmv(data, compressor);
            return output.ToArray();
        }
    }

    /// <summary>
    /// Decompresses at the default level; DeflateCore.ajmw gets both the raw array and the stream
    /// wrapped around it.
    /// </summary>
    public static string DecompressToString(byte[] compressed) {
        using (var input = new System.IO.MemoryStream(compressed)) {
            System.IO.Stream decompressor = new CompressionStream(input, CompressionMode.Decompress);
            return DeflateCore.ajmw(compressed, decompressor);
        }
    }

    public static byte[] DecompressBytes(byte[] compressed) {
        using (var input = new System.IO.MemoryStream(compressed)) {
            System.IO.Stream decompressor = new CompressionStream(input, CompressionMode.Decompress);
            return DeflateCore.ajmx(compressed, decompressor);
        }
    }
}
