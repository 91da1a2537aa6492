/*
 * Pairs a value string with a description; the one-argument constructor sets the description to an
 * empty string, while the parameterless one leaves both null.
 */
using System;

namespace CALVAREN.Common.CommonStructures;

[Serializable]
public class ValueDescriptionStructure
{
	private string xx;

	private string xy;

	public string Value
	{
		get
		{
			return this.xx;
		}
		set
		{
			this.xx = value;
		}
	}

	public string Description
	{
		get
		{
			return this.xy;
		}
		set
		{
			this.xy = value;
		}
	}

	public ValueDescriptionStructure()
	{
	}

	public ValueDescriptionStructure(string value, string description)
	{
		Value = value;
		Description = description;
	}

	public ValueDescriptionStructure(string value)
	{
		Value = value;
		Description = "";
	}
}
