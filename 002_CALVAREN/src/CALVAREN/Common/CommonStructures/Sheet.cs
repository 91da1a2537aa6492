/*
 * Describes one named sheet with a selection flag and its list of Field entries, which starts
 * empty so entries can be added at once.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures;

[Serializable]
public sealed class Sheet
{
	private string xs;

	private bool xt;

	public List<Field> Fields = new List<Field>();

	public string Name
	{
		get
		{
			return this.xs;
		}
		set
		{
			this.xs = value;
		}
	}

	public bool Selected
	{
		get
		{
			return this.xt;
		}
		set
		{
			this.xt = value;
		}
	}
}
