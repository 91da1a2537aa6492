/*
 * Derives key bytes from a password, salt and iteration count, using the platform
 * Rfc2898DeriveBytes when it works and ManagedPbkdf2DeriveBytes otherwise. A static flag shared by
 * all instances records a platform failure, so later instances go straight to the managed deriver.
 */
using System;
using System.Security.Cryptography;

internal sealed class FallbackDeriveBytes : DeriveBytes
{
	/// <summary>
	/// Set by any instance on a platform failure and never cleared.
	/// </summary>
	private static volatile bool platformDerivationFailed;

	private DeriveBytes inner;

	private readonly byte[] password;

	private readonly byte[] salt;

	private readonly int iterations;

	public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
	{
		this.password = password;
		this.salt = salt;
		this.iterations = iterations;
		if (!FallbackDeriveBytes.platformDerivationFailed)
		{
			try
			{
				this.inner = new Rfc2898DeriveBytes(password, salt, iterations);
			}
			catch
			{
				FallbackDeriveBytes.platformDerivationFailed = true;
			}
		}
		if (this.inner == null)
		{
			this.inner = new ManagedPbkdf2DeriveBytes(password, salt, iterations);
		}
	}

	public override byte[] GetBytes(int cb)
	{
		byte[] array = null;
		if (!(this.inner is ManagedPbkdf2DeriveBytes))
		{
			try
			{
				byte[] bytes = this.inner.GetBytes(cb);
				array = bytes;
			}
			catch
			{
				FallbackDeriveBytes.platformDerivationFailed = true;
			}
		}
		// Null here means the platform call threw, so the managed deriver replaces inner for this
		// and every later call.
		if (array == null)
		{
			if (!(this.inner is ManagedPbkdf2DeriveBytes))
			{
				this.inner = new ManagedPbkdf2DeriveBytes(this.password, this.salt, this.iterations);
			}
			array = this.inner.GetBytes(cb);
		}
		return array;
	}

	public override void Reset()
	{
		throw new NotSupportedException();
	}
}
