/*
 * Keeps a grid of cell strings keyed by (row, column), along with the column field names and a
 * default for each column, and checks for orphan rows. CheckOrphanValues walks every row and
 * column, uses IsRelatedIdOrMainIdField against the given definition to tell key fields apart, and
 * throws a single SimpleException listing all bad rows.
 */
using CALVAREN.Common;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Definition.Structures;

using System;
using CALVAREN.Reader;

namespace CALVAREN.Reader.Reader.Base
{
	abstract class DataFiller
	{
		private int _totalRows = 0;
		public readonly List<string> FieldNames = new List<string>();
		public readonly Dictionary<Tuple<int, int>, string> Values = new Dictionary<Tuple<int, int>, string>();
		public readonly List<string> DefaultValues = new List<string>(); 

		protected DataFiller()
		{ }

		public bool HaveValues
		{
			get
			{
				return Values.Any();
			}
		}

		public int TotalRows
		{
			get
			{
				// Zero means "not computed", so an empty grid recomputes on every read; with keys
				// in rows 0..5 this yields 6.
				if(_totalRows == 0)
				{
					_totalRows = !HaveValues ? 0 : Values.Max(v => v.Key.Item1) + 1;
				} 
				return _totalRows;
			}
			set
			{
				_totalRows = value;
			}
		}

		protected int TotalColumns
		{
			get
			{
				return FieldNames.Count;
			}
		}

		protected void CheckOrphanValues(string name, dynamic definition)
		{
			var rowsWithErrors = new List<string>();
			for(int i = 0; i < TotalRows; i++)
			{
				var haveError = false;
				var orphanError = false;
				for(int j = 0; j < TotalColumns; j++)
				{
					var currentField = FieldNames.ElementAt(j);
					dynamic isRelatedIdOrMainIdField = IsRelatedIdOrMainIdField(definition, currentField);
					var tuple = new Tuple<int, int>(i, j);
					// Values[tuple] throws if any cell is absent, so fillers must store every
					// (row, column) pair, even as null; DefaultValues needs one entry per column.
					if(isRelatedIdOrMainIdField && Values[tuple] == null && string.IsNullOrEmpty(DefaultValues[j]))
					{
						haveError = true;
					}
					if(!isRelatedIdOrMainIdField && Values[tuple] != null)
					{
						orphanError = true;
					}
				}

				// A row is reported only when a key field has neither value nor default and some
				// other field still holds a value.
				if(haveError && orphanError)
				{
					// Row indexes are reported offset by 4, so index 0 appears as "4".
					rowsWithErrors.Add((i + 4).ToString());
				}
			}

			if(CollectionHelpers.ListHasItems(rowsWithErrors))
			{
				ThrowOrphanValuesException(name, rowsWithErrors);
			}

		}

		private static bool IsRelatedIdOrMainIdField(object definition, string fieldName)
		{
			IField field = null;

			if(definition is IMasterFileBase)
			{
				var mf = (IMasterFileBase)definition;
				field = mf.Fields.SingleOrDefault(f => f.FieldName == fieldName);
			}

			// If the definition implements both interfaces, the flexi group lookup overrides;
			// SingleOrDefault throws on duplicate field names.
			if(definition is IFlexiGroup)
			{
				var fg = (IFlexiGroup)definition;
				field = fg.FlexiFields.SingleOrDefault(f => f.FieldName == fieldName);
			}

			return field != null && field.IsRelatedIdOrMainIdField();
		}

		private static void ThrowOrphanValuesException(string name, List<string> rowsWithErrors)
		{
			throw new SimpleException(
				"Masterfile: " + name +
				Environment.NewLine +
				"Orphan value/s in row/s: \"" + string.Join(",", rowsWithErrors) + "\"." +
				Environment.NewLine +
				"Please check that in this row/s there are no cells with empty spaces or values that are useless or that it contains a RelatedId/Id value." +
				Environment.NewLine +
				"Otherwise, delete the whole row/s on the Excel file if you can't find the error.");
		}
	}
}
