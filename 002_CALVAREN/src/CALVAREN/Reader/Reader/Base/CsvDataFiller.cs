/*
 * Turns comma-separated text into header field names and a map of cells keyed by (data row,
 * column), using state inherited from DataFiller. SplitAndValidateLines is a static step that
 * cleans and checks the raw text. Populate then takes the first line as the header and the rest as
 * data rows. It ends by calling CheckOrphanValues with the definition's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using CALVAREN.Common;
using CALVAREN.Common.Constants;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;

using static CALVAREN.Common.Helpers.CommonHelper;

namespace CALVAREN.Reader.Reader.Base
{
    /// <summary>
    /// Data is a csv file. The fields are separated by commas.
    /// </summary>
    internal sealed class CsvDataFiller : DataFiller
    {
		internal void Populate(IList<string> lines, object definition)
		{
			string definitionName;
			// Clears the shared state so totals, defaults, names and values from an earlier file
			// do not carry into this one.
			TotalRows = 0;
			DefaultValues.Clear();
			FieldNames.Clear();
			Values.Clear();
			// The default case is written first but is only taken when neither interface matches,
			// and then the name is empty.
			switch (definition)
			{
			default:
				definitionName = "";
				break;
			case IMasterFileBase masterFile:
				definitionName = masterFile.MasterFileName;
				break;
			case IFlexiGroup flexiGroup:
				definitionName = flexiGroup.FlexiGroupName;
				break;
			}
			Populate(lines);
			// The dynamic cast picks the CheckOrphanValues overload at run time from the
			// definition's actual type.
			CheckOrphanValues(definitionName, (dynamic)definition);
		}

		private void Populate(IList<string> lines)
		{
			// The first line is the header; First throws if the list is empty.
			FieldNames.AddRange(ParseCsvLine(lines.First<string>()));
			FillValues(lines);
		}

		internal static List<string> SplitAndValidateLines(string fileName, string content)
		{
			//Remove blank lines
			List<string> lines = (from line in content.Split(new string[]
			{
				Environment.NewLine,
				"\n"
			}, StringSplitOptions.RemoveEmptyEntries)
			where Regex.IsMatch(line, "[^,]")
			select line.Trim(new char[]
			{
				','
			})).ToList<string>();
			// Lines are already trimmed of commas at both ends, so "a,b," becomes "a,b" and
			// passes. ",,x," becomes "x", which splits into one part and rejects the whole file.
			bool lacksSeparator = lines.Any((string row) => row.Split(new char[]
			{
				','
			}).Length <= 1);
			if (lacksSeparator)
			{
				throw new PopupException("File " + fileName + " does not have a correct comma separator", false);
			}
			return lines;
		}

		private void FillValues(IList<string> lines)
		{
			// Starts at 1 to skip the header, and the reported line number counts the header as 0.
			for (int i = 1; i < lines.Count; i++)
			{
				List<string> fields = ParseCsvLine(lines[i]).ToList<string>();
				if (fields.Count != TotalColumns)
				{
					if (!SettingsManager.GetSettings().AllowEmptyCsvFields)
					{
						throw new PopupException(string.Format("Line {0} has {1} fields and it should have {2}. ", i, fields.Count, TotalColumns) + "The same number of fields as the header row", false);
					}
					// Short rows are padded with empty strings when settings allow it; with 3
					// columns, "a,b" becomes a, b and "". Extra fields past TotalColumns are
					// ignored by the loop below.
					while (fields.Count < TotalColumns)
					{
						fields.Add(string.Empty);
					}
				}
				for (int j = 0; j < TotalColumns; j++)
				{
					// Subtracting 1 makes the first data row 0 in the key.
					Values.Add(new Tuple<int, int>(i - 1, j), fields[j]);
				}
			}
		}
	}
}
