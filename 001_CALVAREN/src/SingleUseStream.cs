using System;
using System.IO;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Utilities.IO;

/// <summary>
/// Wraps a stream that may be handed out or copied only once.
/// </summary>
public sealed class SingleUseStream : CmsProcessable, CmsReadable
{
  private Stream stream;
  private bool used;

  public SingleUseStream(Stream stream)
  {
    this.stream = stream;
  }

  /// <summary>
  /// GetInputStream and Write share one use, so after either of them the next call to both throws
  /// InvalidOperationException.
  /// </summary>
  public Stream GetInputStream()
  {
    CheckSingleUsage();
    return stream;
  }

  public void Write(Stream output)
  {
    CheckSingleUsage();
    // Copies all remaining data into the output and closes the wrapped stream. The output stays
    // open.
    Streams.PipeAll(stream, output);
    stream.Close();
  }

  [Obsolete]
  public object GetContent()
  {
    return GetInputStream();
  }

  private void CheckSingleUsage()
  {
    // The lock makes check and set atomic, so two threads cannot both pass.
    lock (this)
    {
      if (used)
      {
        throw new InvalidOperationException("The stream can only be used once.");
      }
      used = true;
    }
  }
}
