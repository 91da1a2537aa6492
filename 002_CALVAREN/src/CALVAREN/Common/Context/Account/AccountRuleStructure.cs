/*
 * Describes one account rule by name, type and a period range, together with a fixed array of
 * dimension rules.
 */
using System;

namespace CALVAREN.Common.Context.Account;

public class AccountRuleStructure
{
    /// <summary>
    /// Created with seven slots that start null; filling them is left to callers, and an index
    /// outside 0 to 6 throws IndexOutOfRangeException.
    /// </summary>
    public AccountDimRule[] Dim = new AccountDimRule[7];
    private int dje_zP2QUX6V54S7F3EEHJ7W6C_dortatix;

    private int dje_z8Y4AVCNYLY78QHZLL459A_dortatix;

    private string dje_zDL4HXNVWUZYT69TFHU4NX_dortatix;

	private string dje_zH5RM7CVVWU32RGVSXJ79E_dortatix;

	public int PeriodFrom
	{
		get
		{
			return this.dje_zP2QUX6V54S7F3EEHJ7W6C_dortatix;
		}
		set
		{
			this.dje_zP2QUX6V54S7F3EEHJ7W6C_dortatix = value;
		}
	}

	public int PeriodTo
	{
		get
		{
			return this.dje_z8Y4AVCNYLY78QHZLL459A_dortatix;
		}
		set
		{
			this.dje_z8Y4AVCNYLY78QHZLL459A_dortatix = value;
		}
	}

	public string Name
	{
		get
		{
			return this.dje_zDL4HXNVWUZYT69TFHU4NX_dortatix;
		}
		set
		{
			this.dje_zDL4HXNVWUZYT69TFHU4NX_dortatix = value;
		}
	}

	public string Type
	{
		get
		{
			return this.dje_zH5RM7CVVWU32RGVSXJ79E_dortatix;
		}
		set
		{
			this.dje_zH5RM7CVVWU32RGVSXJ79E_dortatix = value;
		}
	}
}
