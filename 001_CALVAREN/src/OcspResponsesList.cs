/*
 * Holds a list of OCSP response identifiers as an ASN.1 sequence, built either from identifier
 * objects or from a parsed sequence. The parsed form is an outer sequence whose only element is
 * the inner list, and ToAsn1Object produces that same shape by wrapping the stored list, so
 * GetInstance on its output gives back the same identifiers.
 */
using System;
using System.Collections;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Utilities.Collections;

/// <summary>
/// A sequence of OCSP response identifiers.
/// </summary>
public sealed class OcspResponsesList : Asn1Encodable
{
  private readonly Asn1Sequence responses;

  private OcspResponsesList(Asn1Sequence seq)
  {
    // An outer sequence with any count other than one throws; each inner element is run through
    // OcspResponsesID.GetInstance only to check that it parses, and the results are discarded.
    if (seq == null)
    {
      throw new ArgumentNullException(nameof(seq));
    }
    if (seq.Count != 1)
    {
      throw new ArgumentException("Unexpected sequence size: " + seq.Count, nameof(seq));
    }
    responses = (Asn1Sequence)seq[0].ToAsn1Object();
    foreach (Asn1Encodable element in responses)
    {
      OcspResponsesID.GetInstance(element.ToAsn1Object());
    }
  }

  public OcspResponsesList(params OcspResponsesID[] ocspResponses)
  {
    if (ocspResponses == null)
    {
      throw new ArgumentNullException(nameof(ocspResponses));
    }
    responses = new DerSequence(ocspResponses);
  }

  public OcspResponsesList(IEnumerable ocspResponses)
  {
    if (ocspResponses == null)
    {
      throw new ArgumentNullException(nameof(ocspResponses));
    }
    if (!CollectionUtilities.CheckElementsAreOfType(ocspResponses, typeof(OcspResponsesID)))
    {
      throw new ArgumentException("All elements must be OcspResponsesID objects.", nameof(ocspResponses));
    }
    responses = new DerSequence(Asn1EncodableVector.FromEnumerable(ocspResponses));
  }

  public static OcspResponsesList GetInstance(object obj)
  {
    // Null comes back as null and an existing instance is returned unchanged; any Asn1Sequence
    // goes through the checking constructor.
    if (obj == null || obj is OcspResponsesList)
    {
      return (OcspResponsesList)obj;
    }
    if (obj is Asn1Sequence)
    {
      return new OcspResponsesList((Asn1Sequence)obj);
    }
    throw new ArgumentException("Unsupported object: " + obj.GetType().Name, nameof(obj));
  }

  public OcspResponsesID[] ToArray()
  {
    OcspResponsesID[] result = new OcspResponsesID[responses.Count];
    for (int i = 0; i < responses.Count; i++)
    {
      result[i] = OcspResponsesID.GetInstance(responses[i].ToAsn1Object());
    }
    return result;
  }

  public override Asn1Object ToAsn1Object()
  {
    return new DerSequence(responses);
  }
}
