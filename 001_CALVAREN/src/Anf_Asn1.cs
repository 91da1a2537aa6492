/*
 * Defines two element types that extend Element and one ASN.1 value type. NamedElement and
 * ValueNode are built mostly through static factory methods, which pick an ElementKind and then
 * fill the name, payload, index and range through the base class setters. OidWithParameters holds
 * an object identifier and optional parameters. It is built either from parts or from a parsed
 * sequence, and it encodes itself back into a DER sequence.
 */
using System;
using Org.BouncyCastle.Asn1;

internal sealed class NamedElement : Element
{
	private int size;

	private string text;

	/// <summary>
	/// The read-only, write-only and read-write factories differ only in the kind they set; because
	/// they use the parameterless constructor, size stays 0 for these elements.
	/// </summary>
	internal static NamedElement CreateReadOnly(string name, Payload value, string data)
	{
		NamedElement val = new NamedElement();
		val.SetName(name);
		val.SetKind(ElementKind.ReadOnly);
		val.SetPayload(value);
		val.text = data;
		return val;
	}

	internal static NamedElement CreateWriteOnly(string name, Payload value, string data)
	{
		NamedElement val = new NamedElement();
		val.SetName(name);
		val.SetKind(ElementKind.WriteOnly);
		val.SetPayload(value);
		val.text = data;
		return val;
	}

	internal static NamedElement CreateReadWrite(string name, Payload value, string data)
	{
		NamedElement val = new NamedElement();
		val.SetName(name);
		val.SetKind(ElementKind.ReadWrite);
		val.SetPayload(value);
		val.text = data;
		return val;
	}

	/// <summary>
	/// Labels and comments receive only a name, a kind and text; no payload is set.
	/// </summary>
	internal static NamedElement CreateLabel(string name, string data)
	{
		return new NamedElement(name, ElementKind.Label) { text = data };
	}

	internal static NamedElement CreateComment(string name, string data)
	{
		return new NamedElement(name, ElementKind.Comment) { text = data };
	}

	/// <summary>
	/// This is the only path that sets size, and a false isReadOnly yields ReadWrite, never
	/// WriteOnly.
	/// </summary>
	internal NamedElement(string name, bool isReadOnly, int index, int size, Payload value, string data)
		: base(name, isReadOnly ? ElementKind.ReadOnly : ElementKind.ReadWrite)
	{
		SetIndex(index);
		SetPayload(value);
		this.size = size;
		text = data;
	}

	internal NamedElement(string name, ElementKind cons)
		: base(name, cons)
	{
	}

	/// <summary>
	/// The name is passed to the constructor and set again by SetName; value becomes the range
	/// start and crc the range end.
	/// </summary>
	internal static NamedElement CreateRange(string name, Payload asType, long value, long crc)
	{
		NamedElement val = new NamedElement(name, ElementKind.Range);
		val.SetName(name);
		val.SetPayload(asType);
		val.SetRangeStart(value);
		val.SetRangeEnd(crc);
		return val;
	}

	internal NamedElement()
	{
	}

	public int GetSize()
	{
		return size;
	}

	public string GetText()
	{
		return text;
	}
}
internal sealed class ValueNode : Element
{
	internal static ValueNode CreateSized(string name, Payload value, int size)
	{
		// Sized nodes keep their size through SetIndex rather than in a separate size field.
		ValueNode obj = new ValueNode(name, ElementKind.Sized);
		obj.SetIndex(size);
		obj.SetPayload(value);
		return obj;
	}

	internal static ValueNode CreateEmpty(string name)
	{
		return new ValueNode(name, ElementKind.Empty);
	}

	internal static ValueNode CreateMarker(string name)
	{
		return new ValueNode(name, ElementKind.Marker);
	}

	private ValueNode(string name, ElementKind cons)
		: base(name, cons)
	{
	}

	internal ValueNode()
	{
	}
}
public sealed class OidWithParameters : Asn1Encodable
{
	private readonly DerObjectIdentifier algorithm;

	private readonly Asn1Object parameters;

	public OidWithParameters(DerObjectIdentifier algorithm)
		: this(algorithm, null)
	{
	}

	public OidWithParameters(DerObjectIdentifier algorithm, Asn1Encodable parameters)
	{
		if (algorithm == null)
		{
			throw new ArgumentNullException(ResourceStrings.Get(-994978531));
		}
		this.algorithm = algorithm;
		if (parameters != null)
		{
			this.parameters = parameters.ToAsn1Object();
		}
	}

	public OidWithParameters(Asn1Sequence seq)
	{
		if (seq == null)
		{
			throw new ArgumentNullException(ResourceStrings.Get(-994978544));
		}
		// Only one or two elements are accepted, so a count of 3 throws with the count added to
		// the message; a first element that is not an identifier fails the cast below.
		if (seq.GetCount() < 1 || seq.GetCount() > 2)
		{
			throw new ArgumentException(ResourceStrings.Get(-995020354) + seq.GetCount(), ResourceStrings.Get(-994978521));
		}
		algorithm = (DerObjectIdentifier)seq[0].ToAsn1Object();
		if (seq.GetCount() > 1)
		{
			parameters = seq[1].ToAsn1Object();
		}
	}

	public static OidWithParameters GetInstance(object obj)
	{
		// A null input returns null, an existing instance is returned as is, and any other type
		// throws.
		if (obj == null || obj is OidWithParameters)
		{
			return (OidWithParameters)obj;
		}
		if (obj is Asn1Sequence)
		{
			return new OidWithParameters((Asn1Sequence)obj);
		}
		throw new ArgumentException(ResourceStrings.Get(-994978502) + obj.GetType().Name, ResourceStrings.Get(-994978050));
	}

	public DerObjectIdentifier GetIdentifier()
	{
		return algorithm;
	}

	public Asn1Object GetParameters()
	{
		return parameters;
	}

	public override Asn1Object ToAsn1Object()
	{
		// The identifier always comes first, and parameters are appended only when present, so a
		// value built from a one-element sequence encodes back to one element.
		Asn1EncodableVector asn1EncodableVector = new Asn1EncodableVector(new Asn1Encodable[1] { algorithm });
		if (parameters != null)
		{
			asn1EncodableVector.Add(new Asn1Encodable[1] { parameters });
		}
		return new DerSequence(asn1EncodableVector);
	}
}
