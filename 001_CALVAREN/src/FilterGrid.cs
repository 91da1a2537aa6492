using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using IField = CALVAREN.Common.Interface.Structures.IField;
using IFlexiField = CALVAREN.Common.Interface.Structures.IFlexiField;
using IFlexiGroup = CALVAREN.Common.Interface.Structures.IFlexiGroup;
using IMasterFile = CALVAREN.Common.Interface.Structures.IMasterFile;
using IMasterFileBase = CALVAREN.Common.Interface.Structures.IMasterFileBase;
using IRelatedMasterFile = CALVAREN.Common.Interface.Structures.IRelatedMasterFile;
using IUiFlexiGroup = CALVAREN.Common.Interface.Structures.UI.IUiFlexiGroup;
using IUiField = CALVAREN.Common.Interface.Structures.UI.IUiField;
using IUiMasterFile = CALVAREN.Common.Interface.Structures.UI.IUiMasterFile;
using IUiMasterFileBase = CALVAREN.Common.Interface.Structures.UI.IUiMasterFileBase;
using IUiRelatedMasterFile = CALVAREN.Common.Interface.Structures.UI.IUiRelatedMasterFile;

/// <summary>
/// Filtering control.
/// </summary>
public sealed class FilterGrid : DataGridView
{
	/// <summary>
	/// Business master file.
	/// </summary>
	private IMasterFile masterFile;

	/// <summary>
	/// UI master file.
	/// </summary>
	private IUiMasterFile uiMasterFile;

	/// <summary>
	/// Initialises a new instance of the <see cref="FilterGrid"/> class.
	/// </summary>
	public FilterGrid()
	{
		DataError += OnDataError;
		CellContentClick += OnCellContentClick;

		RowHeadersVisible = false;
		AllowUserToResizeRows = false;
		AllowUserToOrderColumns = false;

		EnabledChanged += OnEnabledChanged;
		CellValueChanged += OnCellValueChanged;

		// Combo box cells only raise CellValueChanged once the edit is committed, so committing on
		// every dirty change makes the dependent columns refresh as soon as a choice is picked
		// rather than when the cell loses focus.
		CurrentCellDirtyStateChanged += delegate
		{
			if (IsCurrentCellDirty)
			{
				CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		};
	}

	/// <summary>
	/// Clears all columns from the filter control.
	/// </summary>
	public void ClearColumns()
	{
		Columns.Clear();
	}

	/// <summary>
	/// Initializes filter grid with specified master file.
	/// </summary>
	/// <param name="uiFile">Ui master file.</param>
	/// <param name="businessFile">Business master file.</param>
	public void Initialize(IUiMasterFile uiFile, IMasterFile businessFile)
	{
		uiMasterFile = uiFile;
		masterFile = businessFile;

		Columns.Clear();
		InitializeColumns();
	}

	/// <summary>
	/// Builds filter criteria list from grid rows.
	/// </summary>
	/// <returns>List of filters</returns>
	public IEnumerable<Filter> GetActiveFilters()
	{
		// Only rows whose value cell holds something, or is read-only because the operator takes
		// no value, become filters. Rows that CreateFilter cannot resolve come back as null and
		// are dropped, so a half-filled row is skipped silently rather than reported. A disabled
		// grid always yields an empty list.
		return Enabled
			? Rows.Cast<DataGridViewRow>().Where(pos => pos.Cells[3].Value != null || pos.Cells[3].ReadOnly).Select(CreateFilter).Where(pos => pos != null).ToList()
			: new List<Filter>();
	}

	/// <summary>
	/// Validates the values of the filter rows against their field types.
	/// </summary>
	/// <returns>List of errors</returns>
	public IEnumerable<string> ValidateFilters()
	{
		var vs = new List<string>();
		foreach (var item in GetActiveFilters())
		{
			var current = item;
			var uiField1 = uiMasterFile.Fields.FirstOrDefault(v => v.FieldName == current.FieldName);
			if (uiField1 != null)
			{
				// The field's type name is resolved from a prefixed type name. If it does not
				// resolve, the type is null and ValidateValue adds no error.
				var type = Type.GetType(ResourceStrings.hjs(-994843200) + uiField1.Type);
				switch (current.Operator)
				{
					case SqlOperator.Empty:
					case SqlOperator.NotEmpty:
					case SqlOperator.True:
					case SqlOperator.False:
						break;
					case SqlOperator.Like:
					case SqlOperator.NotLike:
					case SqlOperator.Equal:
					case SqlOperator.NotEqual:
					case SqlOperator.GreaterThan:
					case SqlOperator.GreaterThanOrEqualTo:
					case SqlOperator.LessThan:
					case SqlOperator.LessThanOrEqualTo:
						ValidateValue(type, current.Value, uiField1.DisplayName, ref vs);
						break;
					case SqlOperator.Between:
					case SqlOperator.NotBetween:
					case SqlOperator.InList:
					case SqlOperator.NotInList:
						// Range and list operators need several values. A value without the
						// separator is reported as a single error for the whole row. Otherwise
						// each comma-separated part is trimmed and checked on its own, so "1, x,
						// 3" yields one error, for "x".
						if (current.Value.Contains(ResourceStrings.hjs(-994879287)))
						{
							var array = current.Value.Split(',');
							foreach (var type2 in array)
							{
								ValidateValue(type, type2.Trim(), uiField1.DisplayName, ref vs);
							}
						}
						else
						{
							vs.Add(ResourceStrings.hjs(-994840352) + current.Value + ResourceStrings.hjs(-994840444) + uiField1.DisplayName + ResourceStrings.hjs(-994840430));
						}

						break;
					default:
						// Every operator must be handled by one of the cases above, so adding a
						// SqlOperator member without a case here makes validation throw.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		return vs;
	}

	/// <summary>
	///     Sets the grid filter rows to the parameter's specified collection of filter criteria.
	/// </summary>
	/// <param name="filters">List of filters.</param>
	public void LoadFilters(IEnumerable<Filter> filters)
	{
		Rows.Clear();

		// Rows are filled by position, so each new row's index equals the filter's index in the
		// sequence. This holds only because Rows.Clear leaves the grid without rows first.
		foreach (var value in filters.Select((v, index) => new {Value = v, Index = index}))
		{
			Rows.Add();
			var index = value.Index;
			// A master file name with no match gives null, and DisplayName then throws. First also
			// throws when the field is missing. Either error aborts the load, leaving the rows
			// added so far.
			Rows[index].Cells[0].Value = GetUiMasterFileByName(value.Value.MasterFileName).DisplayName;
			Rows[index].Cells[1].Value = GetUiMasterFileByDisplayName(Rows[index].Cells[0].Value.ToString()).Fields
				.First(v => v.FieldName == value.Value.FieldName).DisplayName;

			// Setting the cells in column order matters. Each assignment raises CellValueChanged
			// and clears the cells after it, so the value is written last.
			Rows[index].Cells[2].Value = GetOperatorDisplayName(value.Value.Operator);
			Rows[index].Cells[3].Value = value.Value.Value;
		}
	}

	/// <summary>
	/// "Cell value changed" event handler.
	/// </summary>
	/// <param name="sender">Object which invoked the event.</param>
	/// <param name="e">Contains information about the cell, which value was changed.</param>
	private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
	{
		// The cast means every column this handler reacts to must hold string values. An empty or
		// cleared cell ends here, which also stops the cascade below from reacting to the nulls it
		// writes into later columns.
		if (string.IsNullOrEmpty((string) Rows[e.RowIndex].Cells[e.ColumnIndex].Value))
		{
			return;
		}

		object[] choices;
		IUiMasterFileBase masterFileUi;
		IField field;
		string sourceDisplayName;
		string displayName;
		// Changing the source in column 0 invalidates field, operator and value, so all three are
		// cleared before the field list is rebuilt. Setting the field to the first item then
		// raises this handler again for column 1, which fills the operators in turn.
		if (e.ColumnIndex == 0)
		{
			Rows[e.RowIndex].Cells[1].Value = null;
			Rows[e.RowIndex].Cells[2].Value = null;
			Rows[e.RowIndex].Cells[3].Value = null;
			sourceDisplayName = (string)Rows[e.RowIndex].Cells[0].Value;
			masterFileUi = GetUiMasterFileByDisplayName(sourceDisplayName);
			// A display name that matches no master file, related file or flexi group leaves the
			// field list as it was and only the cleared cells change.
			if (masterFileUi == null)
			{
				return;
			}

			((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Items.Clear();
			if (masterFileUi is IUiMasterFile)
			{
				var items = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Items;
				choices = masterFileUi.Fields.Where(v => v.ShowInDataRetrieve).Select(v => v.DisplayName).ToArray();
				items.AddRange(choices);
				((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Value = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Items[0];
				return;
			}

			var fieldNames = masterFileUi.Fields.Where(v => v.ShowInDataRetrieve).Select(v => v.DisplayName).ToArray();
			var items2 = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Items;
			items2.AddRange(fieldNames);
			((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Value = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[1]).Items[0];
			return;
		}

		if (e.ColumnIndex == 1)
		{
			Rows[e.RowIndex].Cells[2].Value = null;
			Rows[e.RowIndex].Cells[3].Value = null;
			sourceDisplayName = (string) Rows[e.RowIndex].Cells[0].Value;
			displayName = (string)Rows[e.RowIndex].Cells[1].Value;
			// Flexi groups are not found among the business master files, so this returns null for
			// them and GetField then looks the field up through GetFlexiGroup instead.
			var masterFileBusiness = GetMasterFileByDisplayName(sourceDisplayName);
			field = GetField(masterFileBusiness, sourceDisplayName, displayName);
			((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items.Clear();
			// The operators offered depend on the field type. Strings get like, list and emptiness
			// tests, bools get true, false and emptiness tests, and dates get equality and
			// ordering only. Every other type, numbers included, gets the full set with ranges and
			// lists. Each display text here must match a branch in ParseOperator, or CreateFilter
			// fails and the row is dropped.
			if (field.FieldType == typeof(string))
			{
				var stringOperators = new []
				{
					ResourceStrings.hjs(-994840505),
					ResourceStrings.hjs(-994840486),
					ResourceStrings.hjs(-994840467),
					ResourceStrings.hjs(-994840449),
					ResourceStrings.hjs(-994844603),
					ResourceStrings.hjs(-994840563)
				};
				var items3 = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items;
				items3.AddRange(stringOperators);
				((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Value = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items[0];
				return;
			}

			if (field.FieldType == typeof(bool))
			{
				var boolOperators = new []
				{
					ResourceStrings.hjs(-994840547),
					ResourceStrings.hjs(-994840560),
					ResourceStrings.hjs(-994844603),
					ResourceStrings.hjs(-994840563)
				};
				var items4 = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items;
				items4.AddRange(boolOperators);
				((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Value = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items[0];
				return;
			}

			if (field.FieldType == typeof(DateTime))
			{
				var dateOperators = new []
				{
					ResourceStrings.hjs(-994840540),
					ResourceStrings.hjs(-994840520),
					ResourceStrings.hjs(-994840120),
					ResourceStrings.hjs(-994840105),
					ResourceStrings.hjs(-994840074),
					ResourceStrings.hjs(-994840186)
				};
				var items5 = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items;
				items5.AddRange(dateOperators);
				((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Value = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items[0];
				return;
			}

			var allOperators = new object[]
			{
				ResourceStrings.hjs(-994840540),
				ResourceStrings.hjs(-994840520),
				ResourceStrings.hjs(-994840150),
				ResourceStrings.hjs(-994840132),
				ResourceStrings.hjs(-994840120),
				ResourceStrings.hjs(-994840105),
				ResourceStrings.hjs(-994840074),
				ResourceStrings.hjs(-994840186),
				ResourceStrings.hjs(-994840467),
				ResourceStrings.hjs(-994840449),
				ResourceStrings.hjs(-994844603),
				ResourceStrings.hjs(-994840563)
			};
			var items6 = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items;
			items6.AddRange(allOperators);
			((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Value = ((DataGridViewComboBoxCell) Rows[e.RowIndex].Cells[2]).Items[0];
			return;
		}

		if (e.ColumnIndex == 2)
		{
			Rows[e.RowIndex].Cells[3].Value = null;
			displayName = (string)Rows[e.RowIndex].Cells[2].Value;
			// Operators whose display text contains one of these fragments take no value, so the
			// value cell is locked and greyed. GetActiveFilters keeps such a row even though its
			// value is null, because the cell is read-only.
			if (displayName.ToLower().Contains(ResourceStrings.hjs(-994840246)) || displayName.ToLower().Contains(ResourceStrings.hjs(-994877457)) || displayName.ToLower().Contains(ResourceStrings.hjs(-994877470)))
			{
				Rows[e.RowIndex].Cells[3].ReadOnly = true;
				Rows[e.RowIndex].Cells[3].Style.BackColor = Color.LightGray;
				return;
			}

			Rows[e.RowIndex].Cells[3].ReadOnly = false;
			Rows[e.RowIndex].Cells[3].Style.BackColor = Color.White;
		}
	}

	/// <summary>
	/// Toggles whether the control's visual style are enabled when the Enabled property changes.
	/// </summary>
	/// <param name="sender">Object which invoked the event.</param>
	/// <param name="e">Contains the event date.</param>
	private void OnEnabledChanged(object sender, EventArgs e)
	{
		if (Enabled)
		{
			DefaultCellStyle.BackColor = SystemColors.Window;
			DefaultCellStyle.ForeColor = SystemColors.ControlText;
			ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Window;
			ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
			ReadOnly = false;
			EnableHeadersVisualStyles = true;
			return;
		}

		DefaultCellStyle.BackColor = SystemColors.Control;
		DefaultCellStyle.ForeColor = SystemColors.GrayText;
		ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
		ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.GrayText;
		// The current cell is cleared before switching to read-only so that no editor stays open
		// on a grid the user can no longer change.
		CurrentCell = null;
		ReadOnly = true;
		EnableHeadersVisualStyles = false;
	}

	/// <summary>
	/// "Cell content clicked" event handler.
	/// </summary>
	/// <param name="sender">Object which invoked the event.</param>
	/// <param name="e">Contains information about the cell clicked.</param>
	private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
	{
		if (e.ColumnIndex != 4)
		{
			return;
		}

		// The new-row placeholder can only be removed once the user has started editing it.
		// Removing it untouched would throw.
		if (IsCurrentRowDirty || !Rows[e.RowIndex].IsNewRow)
		{
			Rows.Remove(Rows[e.RowIndex]);
		}
	}

	/// <summary>
	/// "Data error" event handler
	/// </summary>
	/// <param name="sender">Object which invoked the event.</param>
	/// <param name="e">Contains information about the error.</param>
	private static void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
	{
		// Cancelling stops the default error dialog, for example when a loaded value is not among
		// a combo cell's items.
		e.Cancel = true;
	}

	/// <summary>
	/// Turns grid row into filter criteria.
	/// </summary>
	/// <param name="row">Data grid view row</param>
	/// <returns>Initialized filter.</returns>
	private Filter CreateFilter(DataGridViewRow row)
	{
		// Any lookup failure, such as an unknown source, a field display name not found or an
		// operator text ParseOperator rejects, turns the row into null instead of an exception.
		try
		{
			return new Filter
			{
				MasterFileName = GetUiMasterFileByDisplayName((string)row.Cells[0].Value).MasterFileName,
				FieldName = GetUiMasterFileByDisplayName((string)row.Cells[0].Value).Fields.First(v => v.DisplayName == (string)row.Cells[1].Value).FieldName,
				Operator = ParseOperator((string)row.Cells[2].Value),
				Value = GetFilterValue(row)
			};
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Finds the field name of the row by its display name and returns the row's value, replacing a known attribute name by its id.
	/// </summary>
	/// <param name="row">Data grid view row</param>
	/// <returns>Filter value.</returns>
	private string GetFilterValue(DataGridViewRow row)
	{
		var fieldName = GetUiMasterFileByDisplayName((string)row.Cells[0].Value).Fields.First(v => v.DisplayName == (string)row.Cells[1].Value).FieldName;
		var value = (string)row.Cells[3].Value;
		// Only for this one field, and only when the typed text is a known attribute name, the
		// filter carries the attribute id instead of the text the user typed.
		if (fieldName == ResourceStrings.hjs(-994846207) && value != null && AttributeRegistry.jry().ContainsKey(value))
		{
			return AttributeHelper.GetAttributeId(value);
		}

		return value;
	}

	/// <summary>
	/// Converts sql operator into its display name.
	/// </summary>
	/// <param name="sqlOperator">Sql operator</param>
	/// <returns>Display name</returns>
	private static string GetOperatorDisplayName(SqlOperator sqlOperator)
	{
		switch (sqlOperator)
		{
			case SqlOperator.Like:
				return ResourceStrings.hjs(-994840505);

			case SqlOperator.NotLike:
				return ResourceStrings.hjs(-994840486);

			case SqlOperator.Equal:
				return ResourceStrings.hjs(-994840540);

			case SqlOperator.NotEqual:
				return ResourceStrings.hjs(-994840520);

			case SqlOperator.Between:
				return ResourceStrings.hjs(-994840150);

			case SqlOperator.NotBetween:
				return ResourceStrings.hjs(-994840132);

			case SqlOperator.GreaterThan:
				return ResourceStrings.hjs(-994840120);

			case SqlOperator.GreaterThanOrEqualTo:
				return ResourceStrings.hjs(-994840105);

			case SqlOperator.LessThan:
				return ResourceStrings.hjs(-994840074);

			case SqlOperator.LessThanOrEqualTo:
				return ResourceStrings.hjs(-994840186);

			case SqlOperator.InList:
				return ResourceStrings.hjs(-994840467);

			case SqlOperator.NotInList:
				return ResourceStrings.hjs(-994840449);

			case SqlOperator.Empty:
				return ResourceStrings.hjs(-994844603);

			case SqlOperator.NotEmpty:
				return ResourceStrings.hjs(-994840563);

			case SqlOperator.True:
				return ResourceStrings.hjs(-994840547);

			case SqlOperator.False:
				return ResourceStrings.hjs(-994840560);
		}

		throw new Exception(ResourceStrings.hjs(-994841840));
	}

	/// <summary>
	/// Converts sql operator text into its enumerated type.
	/// </summary>
	/// <param name="text">Sql operator text</param>
	/// <returns>Sql operator</returns>
	private static SqlOperator ParseOperator(string text)
	{
		if (text == ResourceStrings.hjs(-994840505))
		{
			return SqlOperator.Like;
		}

		if (text == ResourceStrings.hjs(-994840486))
		{
			return SqlOperator.NotLike;
		}

		if (text == ResourceStrings.hjs(-994840540))
		{
			return SqlOperator.Equal;
		}

		if (text == ResourceStrings.hjs(-994840520))
		{
			return SqlOperator.NotEqual;
		}

		if (text == ResourceStrings.hjs(-994840150))
		{
			return SqlOperator.Between;
		}

		if (text == ResourceStrings.hjs(-994840132))
		{
			return SqlOperator.NotBetween;
		}

		if (text == ResourceStrings.hjs(-994840120))
		{
			return SqlOperator.GreaterThan;
		}

		if (text == ResourceStrings.hjs(-994840105))
		{
			return SqlOperator.GreaterThanOrEqualTo;
		}

		if (text == ResourceStrings.hjs(-994840074))
		{
			return SqlOperator.LessThan;
		}

		if (text == ResourceStrings.hjs(-994840186))
		{
			return SqlOperator.LessThanOrEqualTo;
		}

		if (text == ResourceStrings.hjs(-994840467))
		{
			return SqlOperator.InList;
		}

		if (text == ResourceStrings.hjs(-994840449))
		{
			return SqlOperator.NotInList;
		}

		if (text == ResourceStrings.hjs(-994844603))
		{
			return SqlOperator.Empty;
		}

		if (text == ResourceStrings.hjs(-994840563))
		{
			return SqlOperator.NotEmpty;
		}

		if (text == ResourceStrings.hjs(-994840547))
		{
			return SqlOperator.True;
		}

		if (text == ResourceStrings.hjs(-994840560))
		{
			return SqlOperator.False;
		}

		throw new Exception(ResourceStrings.hjs(-994841840));
	}

	/// <summary>
	/// Initializes grid columns.
	/// </summary>
	private void InitializeColumns()
	{
		var masterFiles = new List<IUiMasterFileBase>
		{
			uiMasterFile
		};

		// The order here is main file, then related files, then flexi groups, and it sets the
		// order of the source list. A source with no field shown in data retrieval is left out of
		// the list entirely.
		masterFiles.AddRange(uiMasterFile.RelatedMasterFiles);
		masterFiles.AddRange(uiMasterFile.FlexiGroups);
		var masterFileColumn = new DataGridViewComboBoxColumn
		{
			HeaderText = ResourceStrings.hjs(-994840226),
			Name = ResourceStrings.hjs(-994836740),
			CellTemplate = new DataGridViewComboBoxCell(),
			Width = 140,
			Resizable = DataGridViewTriState.False
		};
		masterFileColumn.Items.AddRange(masterFiles.Where(a => a.Fields.Any(b => b.ShowInDataRetrieve)).Select(a => a.DisplayName).ToArray());
		Columns.Add(masterFileColumn);

		// The field column starts with one empty item so that cells have a valid entry before a
		// source is chosen. Each cell's own item list is replaced when its source changes.
		Columns.Add(new DataGridViewComboBoxColumn
		{
			HeaderText = ResourceStrings.hjs(-994843460),
			Name = ResourceStrings.hjs(-994843460),
			CellTemplate = new DataGridViewComboBoxCell(),
			Width = 190,
			Items =
			{
				string.Empty
			},
			Resizable = DataGridViewTriState.False
		});

		Columns.Add(new DataGridViewComboBoxColumn
		{
			HeaderText = ResourceStrings.hjs(-994840215),
			Name = ResourceStrings.hjs(-994840215),
			CellTemplate = new DataGridViewComboBoxCell(),
			Width = 130,
			Resizable = DataGridViewTriState.False
		});

		Columns.Add(new DataGridViewColumn
		{
			HeaderText = ResourceStrings.hjs(-994847706),
			Name = ResourceStrings.hjs(-994847706),
			CellTemplate = new DataGridViewTextBoxCell(),
			Width = 210,
			Resizable = DataGridViewTriState.False
		});

		// Column 4 is the per-row remove button handled in OnCellContentClick. The handlers refer
		// to every column by index, so the column order here must not change.
		Columns.Add(new DataGridViewButtonColumn
		{
			HeaderText = string.Empty,
			Name = ResourceStrings.hjs(-994840200),
			Text = ResourceStrings.hjs(-994890975),
			CellTemplate = new FilterButtonCell(),
			Width = 20,
			Resizable = DataGridViewTriState.False
		});
	}

	/// <summary>
	///     Returns the field's business object found in the master file object, given its display name.
	/// </summary>
	/// <param name="masterFileObj">Master file object.</param>
	/// <param name="fieldName">Field name.</param>
	/// <returns>Field object.</returns>
	private static IField FindField(IMasterFileBase masterFileObj, string fieldName)
	{
		return masterFileObj.Fields.FirstOrDefault(a => a.DisplayName == fieldName);
	}

	/// <summary>
	///     Returns the field's business object found in the flexi group object, given its display name.
	/// </summary>
	/// <param name="flexiGroupObj">Flexi group object.</param>
	/// <param name="fieldName">Field name.</param>
	/// <returns>Field object.</returns>
	private static IField FindFlexiField(IFlexiGroup flexiGroupObj, string fieldName)
	{
		return flexiGroupObj.FlexiFields.FirstOrDefault(a => a.DisplayName == fieldName);
	}

	/// <summary>
	///     Given the master file name and the field's display name, returns the field's Business object.
	/// </summary>
	/// <param name="masterFileObj">Master file object.</param>
	/// <param name="masterFileName">Master file name.</param>
	/// <param name="fieldName">Field name.</param>
	/// <returns>Field object.</returns>
	private IField GetField(IMasterFileBase masterFileObj, string masterFileName, string fieldName)
	{
		IField result;

		if (masterFileObj == null)
		{
			// A null master file means the display name belongs to a flexi group. If that is not a
			// flexi group either, FindFlexiField is called with null and throws.
			var flexiGroupObj = GetFlexiGroup(masterFileName);
			result = FindFlexiField(flexiGroupObj, fieldName);
		}
		else
		{
			result = FindField(masterFileObj, fieldName);
		}

		return result;
	}

	/// <summary>
	///     Retrieves an IUiMasterFileBase object, given its display name.
	/// </summary>
	/// <param name="masterFileName">Master file name.</param>
	/// <returns>Master file object.</returns>
	private IUiMasterFileBase GetUiMasterFileByDisplayName(string masterFileName)
	{
		IUiMasterFileBase result = null;

		// Lookups go to the main file first, then related files, then flexi groups, and the first
		// match wins, so a display name used twice always resolves to the earlier one.
		if (uiMasterFile.DisplayName == masterFileName)
		{
			result = uiMasterFile;
		}
		else if (uiMasterFile.RelatedMasterFiles.Any(a => a.DisplayName == masterFileName))
		{
			result = uiMasterFile.RelatedMasterFiles.First(a => a.DisplayName == masterFileName);
		}
		else if (uiMasterFile.FlexiGroups.Any(a => a.DisplayName == masterFileName))
		{
			result = uiMasterFile.FlexiGroups.First(a => a.DisplayName == masterFileName);
		}

		return result;
	}

	/// <summary>
	///     Retrieves an IUiMasterFileBase object, given its name.
	/// </summary>
	/// <param name="masterFileName">Master file name.</param>
	/// <returns>Master file object.</returns>
	private IUiMasterFileBase GetUiMasterFileByName(string masterFileName)
	{
		IUiMasterFileBase result = null;

		if (uiMasterFile.MasterFileName == masterFileName)
		{
			result = uiMasterFile;
		}
		else if (uiMasterFile.RelatedMasterFiles.Any(a => a.MasterFileName == masterFileName))
		{
			result = uiMasterFile.RelatedMasterFiles.First(a => a.MasterFileName == masterFileName);
		}
		else if (uiMasterFile.FlexiGroups.Any(a => a.MasterFileName == masterFileName))
		{
			result = uiMasterFile.FlexiGroups.First(a => a.MasterFileName == masterFileName);
		}

		return result;
	}

	/// <summary>
	///     Retrieves an IMasterFileBase object, given its display name.
	/// </summary>
	/// <param name="masterFileName">Master file name.</param>
	/// <returns>Master file object.</returns>
	private IMasterFileBase GetMasterFileByDisplayName(string masterFileName)
	{
		if (masterFile.DisplayName == masterFileName)
		{
			return masterFile;
		}

		return masterFile.RelatedMasterFiles.FirstOrDefault(a => a.DisplayName == masterFileName);
	}

	/// <summary>
	///     Retrives an IFlexiGroup object, given its name.
	/// </summary>
	/// <param name="flexiGroupName">Flexi group name.</param>
	/// <returns>Flexi group object.</returns>
	private IFlexiGroup GetFlexiGroup(string flexiGroupName)
	{
		if (uiMasterFile.FlexiGroups.Any(a => a.DisplayName == flexiGroupName))
		{
			var fieldName = uiMasterFile.FlexiGroups.First(a => a.DisplayName == flexiGroupName).FlexiGroupName;

			// The UI group supplies its group name, which is matched against the business group's
			// group name (its display name carries the combined file's prefix). First throws when no
			// business group matches.
			return masterFile.FlexiGroups.First(a => a.FlexiGroupName == fieldName);
		}

		return null;
	}

	/// <summary>
	/// Tries to parse the filter value into corresponding type:
	/// <para>Float</para>
	/// <para>Double</para>
	/// <para>DateTime</para>
	/// <para>Int</para>
	/// <para>Long</para>
	/// If parsing failed add error to error list.
	/// </summary>
	/// <param name="type">Field type</param>
	/// <param name="value">Filter value</param>
	/// <param name="fieldName">Field name</param>
	/// <param name="errors">Error list</param>
	private static void ValidateValue(Type type, string value, string fieldName, ref List<string> errors)
	{
		// Each numeric type is parsed with the current culture, so decimal and thousands
		// separators follow the user's settings. Types not listed here, strings for example, are
		// never reported.
		if (type == typeof(float) && !float.TryParse(value, out _)
			|| type == typeof(double) && !double.TryParse(value, out _)
			|| type == typeof(int) && !int.TryParse(value, out _)
			|| type == typeof(long) && !long.TryParse(value, out _))
		{
			errors.Add(ResourceStrings.hjs(-994840352) + value + ResourceStrings.hjs(-994840444) + fieldName);
		}

		// Dates must match the configured format exactly under the invariant culture. The error
		// names the expected format so the user can correct the value.
		if (type == typeof(DateTime) && !DateTime.TryParseExact(value, MasterFileRules.jde(), CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
		{
			errors.Add(ResourceStrings.hjs(-994840352) + value + ResourceStrings.hjs(-994840444) + fieldName + ResourceStrings.hjs(-994840307) + BooleanConverter.uou<DateFormat>(AppSettings.aiuv().atbl()));
		}
	}
}
