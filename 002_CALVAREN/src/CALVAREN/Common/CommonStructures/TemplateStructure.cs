/*
 * Groups a template's master file, attribute and version strings with its filters and sheets; both
 * lists start empty, while the three strings stay null until set.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures;

[Serializable]
public sealed class TemplateStructure
{
	private string xu;

	private string xv;

	private string xw;

	public List<Filter> Filters = new List<Filter>();

	public List<Sheet> Sheets = new List<Sheet>();

	public string MasterFile
	{
		get
		{
			return this.xu;
		}
		set
		{
			this.xu = value;
		}
	}

	public string Attribute
	{
		get
		{
			return this.xv;
		}
		set
		{
			this.xv = value;
		}
	}

	public string Version
	{
		get
		{
			return this.xw;
		}
		set
		{
			this.xw = value;
		}
	}
}
