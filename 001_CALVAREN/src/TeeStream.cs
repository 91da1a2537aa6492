/*
 * Passes reads through from the input and writes every byte actually read into the output, so the
 * output receives exactly what the reader consumed.
 */
using System.IO;
using Org.BouncyCastle.Utilities.IO;

/// <summary>
/// Reads from one stream and copies everything read into a second stream.
/// </summary>
public sealed class TeeStream : BaseInputStream
{
  private readonly Stream input;
  private readonly Stream output;

  public TeeStream(Stream input, Stream output)
  {
    this.input = input;
    this.output = output;
  }

  public override void Close()
  {
    input.Close();
    output.Close();
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    int read = input.Read(buffer, offset, count);
    // At end of stream nothing is written, since Read then returns 0 and ReadByte returns -1.
    if (read > 0)
    {
      output.Write(buffer, offset, read);
    }
    return read;
  }

  public override int ReadByte()
  {
    int value = input.ReadByte();
    if (value >= 0)
    {
      output.WriteByte((byte)value);
    }
    return value;
  }
}
