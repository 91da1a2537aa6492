/*
 * Splits image-attribute subpacket data into a header and a payload: the first two bytes give the
 * header length, the next two are read as flags, and everything after the header length is the
 * payload.
 */
using System;
using System.IO;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.Attr;

/// <summary>
/// Packet whose data starts with a header holding its length, two flags and a format byte.
/// </summary>
public sealed partial class PrefixedKeyPacket : UserAttributeSubpacket
{
  private static readonly byte[] Zeroes = new byte[12];

  private int headerLength;
  private int firstFlag;
  private int secondFlag;
  private byte[] payload;

  public PrefixedKeyPacket(byte[] data)
    : base(UserAttributeSubpacketTag.ImageAttribute, data)
  {
    if (data.Length < 4)
    {
      throw new ArgumentException("Packet data too short for header.", nameof(data));
    }
    // The header length is little-endian, so the bytes 16, 0 give 16.
    headerLength = ((data[1] & 255) << 8) | (data[0] & 255);
    if (headerLength > data.Length)
    {
      throw new ArgumentException("Header length exceeds packet data length.", nameof(data));
    }
    firstFlag = data[2] & 255;
    secondFlag = data[3] & 255;
    payload = new byte[data.Length - headerLength];
    Array.Copy(data, headerLength, payload, 0, payload.Length);
  }

  public PrefixedKeyPacket(ImageAttrib.Format format, byte[] payload)
    : this(BuildData(format, payload))
  {
  }

  /// <summary>
  /// Writes the length 16, then 1 and the format as the two flag bytes, then 12 zero bytes to fill
  /// the 16-byte header, then the payload, so the parsing constructor reads back firstFlag 1,
  /// secondFlag equal to the format, and the given payload.
  /// </summary>
  private static byte[] BuildData(ImageAttrib.Format format, byte[] payload)
  {
    MemoryStream stream = new MemoryStream();
    stream.WriteByte(16);
    stream.WriteByte(0);
    stream.WriteByte(1);
    stream.WriteByte((byte)format);
    stream.Write(Zeroes, 0, Zeroes.Length);
    stream.Write(payload, 0, payload.Length);
    return stream.ToArray();
  }

  public int GetFirstFlag()
  {
    return firstFlag;
  }

  public int GetSecondFlag()
  {
    return secondFlag;
  }

  public byte[] GetPayload()
  {
    return payload;
  }
}
