/*
 * Bundles cipher parameters with a random source into one ICipherParameters value; both are
 * checked for null, fixed at construction and only read afterwards.
 */
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

public sealed class SignerOptions : ICipherParameters
{
    private readonly ICipherParameters inner;
    private readonly SecureRandom context;
    public SignerOptions(ICipherParameters inner, SecureRandom context)
    {
        if (inner == null)
        {
            throw new ArgumentNullException(ResourceStrings.hjs(-995048692));
        }
        if (context == null)
        {
            throw new ArgumentNullException(ResourceStrings.hjs(-995048701));
        }
        this.inner = inner;
        this.context = context;
    }
    /// <summary>
    /// Without a supplied random source, a new SecureRandom is created for this instance.
    /// </summary>
    public SignerOptions(ICipherParameters inner) : this(inner, new SecureRandom())
    {
    }
    /// <summary>
    /// Returns the same instance as ReadOptions.
    /// </summary>
    public SecureRandom GetOptions()
    {
        return ReadOptions();
    }
    public SecureRandom ReadOptions()
    {
        return this.context;
    }
    public ICipherParameters GetInnerProcessor()
    {
        return this.inner;
    }
}
