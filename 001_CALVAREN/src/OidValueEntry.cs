using Org.BouncyCastle.Asn1;

/// <summary>
/// Pairs an ASN.1 object identifier with its value.
/// </summary>
public sealed class OidValueEntry : Asn1Primitive
{
    // Constructor with parameters
    internal OidValueEntry(Asn1Sequence sequence) : base(sequence)
    {
    }

    // Constructor with parameters
    public OidValueEntry(DerObjectIdentifier oid, Asn1Encodable value) : base(oid, value)
    {
    }
}
