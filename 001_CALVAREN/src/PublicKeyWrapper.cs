/*
 * Wraps key pair parameters for signing, passing the bit length of their order N to the base
 * class, and remembers the identifier when the parameters were looked up by one.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;

/// <summary>
/// Signer parameters built from key pair parameters or from a named parameter set.
/// </summary>
public sealed class PublicKeyWrapper : SignerParameters
{
  private readonly KeyPairParams keyParameters;
  private readonly DerObjectIdentifier identifier;

  public PublicKeyWrapper(KeyPairParams parameters, SecureRandom context)
    : base(context, parameters.GetN().BitLength)
  {
    keyParameters = parameters;
  }

  public PublicKeyWrapper(DerObjectIdentifier identifier, SecureRandom context)
    : this(CurveRegistry.FindParameters(identifier), context)
  {
    // Set only by this constructor; the other constructor leaves it null.
    this.identifier = identifier;
  }

  public KeyPairParams GetPublicKey()
  {
    return keyParameters;
  }

  public DerObjectIdentifier GetIdentifier()
  {
    return identifier;
  }
}
