using System;
using CipherParameters = Org.BouncyCastle.Crypto.ICipherParameters;
using RequestContext = Org.BouncyCastle.Security.SecureRandom;

/// <summary>
/// The constructor rejects nulls, so neither getter ever returns null.
/// </summary>
public sealed class SignerOptions : CipherParameters
{
    private readonly CipherParameters inner;
    private readonly RequestContext context;
    public SignerOptions(CipherParameters inner, RequestContext context)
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
    /// Each instance gets its own new context, so wrappers built this way never share one.
    /// </summary>
    public SignerOptions(CipherParameters inner) : this(inner, new RequestContext())
    {
    }
    public RequestContext GetOptions()
    {
        return ReadOptions();
    }
    public RequestContext ReadOptions()
    {
        return this.context;
    }
    public CipherParameters GetInnerProcessor()
    {
        return this.inner;
    }
}
