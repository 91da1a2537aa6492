/*
 * Holds one dimension rule of an account rule, built in a single constructor call that parses two
 * of its text arguments and stores the rest as given; all properties stay writable afterwards.
 */
using System;

namespace CALVAREN.Common.Context.Account;

public class AccountDimRule
{
    private string dje_zBEMJKQCAHTUAALH5FUF2C_dortatix;
    private string dje_zDPA5MEQEZJ5RBG9HBW7FF_dortatix;
    private DimFlag dje_zP5Y2FVJF88PE5FQKCBD7W_dortatix;
    private string dje_zJ6R2AU86E23A6QNZP7G3A_dortatix;
    private int dje_zQ4SNHG5U3L97STUNFXWFE_dortatix;
    private string dje_zCQKWK36QRRFL23DCDE3MC_dortatix;
    private string dje_zJB4TTHHL5R5YV5DHYPDG5DC93XCQ_dortatix;
    public AccountDimRule(string attribute, string attributeId, string dimFlag, string defaultValue, string matrixId, string relatedAttr, string relatedAttrId)
    {
        Attribute = attribute;
        AttributeId = attributeId;
        // Only the first character is used, cast through its char code, so a dimFlag of "Y..."
        // gives (DimFlag)'Y'; an empty string throws IndexOutOfRangeException and a null one
        // NullReferenceException.
        Flag = (DimFlag)dimFlag[0];
        DefaultValue = defaultValue;
        // int.Parse reads the text in the current culture, so "12" gives 12, while non-numeric
        // text throws FormatException, null throws ArgumentNullException and values beyond int
        // range throw OverflowException.
        MatrixId = int.Parse(matrixId);
        RelatedAttribute = relatedAttr;
        RelatedAttributeId = relatedAttrId;
    }

	public string Attribute
	{
		get
		{
			return this.dje_zBEMJKQCAHTUAALH5FUF2C_dortatix;
		}
		set
		{
			this.dje_zBEMJKQCAHTUAALH5FUF2C_dortatix = value;
		}
	}

	public string AttributeId
	{
		get
		{
			return this.dje_zDPA5MEQEZJ5RBG9HBW7FF_dortatix;
		}
		set
		{
			this.dje_zDPA5MEQEZJ5RBG9HBW7FF_dortatix = value;
		}
	}

	public DimFlag Flag
	{
		get
		{
			return this.dje_zP5Y2FVJF88PE5FQKCBD7W_dortatix;
		}
		set
		{
			this.dje_zP5Y2FVJF88PE5FQKCBD7W_dortatix = value;
		}
	}

	public string DefaultValue
	{
		get
		{
			return this.dje_zJ6R2AU86E23A6QNZP7G3A_dortatix;
		}
		set
		{
			this.dje_zJ6R2AU86E23A6QNZP7G3A_dortatix = value;
		}
	}

	public int MatrixId
	{
		get
		{
			return this.dje_zQ4SNHG5U3L97STUNFXWFE_dortatix;
		}
		set
		{
			this.dje_zQ4SNHG5U3L97STUNFXWFE_dortatix = value;
		}
	}

	public string RelatedAttribute
	{
		get
		{
			return this.dje_zCQKWK36QRRFL23DCDE3MC_dortatix;
		}
		set
		{
			this.dje_zCQKWK36QRRFL23DCDE3MC_dortatix = value;
		}
	}

	public string RelatedAttributeId
	{
		get
		{
			return this.dje_zJB4TTHHL5R5YV5DHYPDG5DC93XCQ_dortatix;
		}
		set
		{
			this.dje_zJB4TTHHL5R5YV5DHYPDG5DC93XCQ_dortatix = value;
		}
	}
}
