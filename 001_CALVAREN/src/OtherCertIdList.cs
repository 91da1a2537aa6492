/*
 * Holds a list of other-certificate identifiers as a flat ASN.1 sequence with no outer wrapper, so
 * a parsed sequence is kept as it is and ToAsn1Object returns that stored object itself.
 */
using System;
using System.Collections;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Utilities.Collections;

/// <summary>
/// A sequence of other certificate identifiers.
/// </summary>
public sealed class OtherCertIdList : Asn1Encodable
{
  private readonly Asn1Sequence content;

  private OtherCertIdList(Asn1Sequence seq)
  {
    if (seq == null)
    {
      throw new ArgumentNullException(nameof(seq));
    }
    // No size check is made, so an empty sequence is accepted; each element is parsed once with
    // OtherCertID.GetInstance to check it before the sequence is kept.
    foreach (Asn1Encodable element in seq)
    {
      OtherCertID.GetInstance(element.ToAsn1Object());
    }
    content = seq;
  }

  public OtherCertIdList(params OtherCertID[] certIds)
  {
    if (certIds == null)
    {
      throw new ArgumentNullException(nameof(certIds));
    }
    content = new DerSequence(certIds);
  }

  public OtherCertIdList(IEnumerable certIds)
  {
    if (certIds == null)
    {
      throw new ArgumentNullException(nameof(certIds));
    }
    // Every element must be an OtherCertID, or an ArgumentException is thrown before anything is
    // encoded.
    if (!CollectionUtilities.CheckElementsAreOfType(certIds, typeof(OtherCertID)))
    {
      throw new ArgumentException("All elements must be OtherCertID objects.", nameof(certIds));
    }
    content = new DerSequence(Asn1EncodableVector.FromEnumerable(certIds));
  }

  public static OtherCertIdList GetInstance(object obj)
  {
    if (obj == null || obj is OtherCertIdList)
    {
      return (OtherCertIdList)obj;
    }
    if (obj is Asn1Sequence)
    {
      return new OtherCertIdList((Asn1Sequence)obj);
    }
    throw new ArgumentException("Unsupported object: " + obj.GetType().Name, nameof(obj));
  }

  public OtherCertID[] ToArray()
  {
    OtherCertID[] result = new OtherCertID[content.Count];
    for (int i = 0; i < content.Count; i++)
    {
      result[i] = OtherCertID.GetInstance(content[i].ToAsn1Object());
    }
    return result;
  }

  public override Asn1Object ToAsn1Object()
  {
    return content;
  }
}
