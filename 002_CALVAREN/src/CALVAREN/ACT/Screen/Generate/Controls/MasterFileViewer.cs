using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Interface.TopGenExtension;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.ACT.Screen.Generate.Controls
{
	/// <summary>
	/// Default controller which decides and implements the 
	/// default system behavioral controls for the default TopGen screen.
	/// </summary>
	public static class MasterFileViewer
	{
		#region Constants

		public const string TabPrefix = "tab_";
		public const string HeaderPrefix = "tab_header_";
		public const string FieldsPrefix = "tab_fields_";
		public const string ActivateCheckboxField = "activateCheckBox";
		public const string SelectedColumn = "_mark_row_column";
		public const string MasterFileName = "masterfile";
		public const string FieldNameField = "fieldName";
		public const string DisplayNameField = "displayName";
		public const string DatabaseName = "databaseName";
		public const string DescriptionField = "description";

		#endregion

		/// <summary>
		/// Provides the entry point to clean pre-exits tabs in the TopGen 
		/// form when no master file is selected.
		/// </summary>
		/// <param name="parentForm">The specified <see cref="IForm"/> to work with.</param>
		public static void Clean(IForm parentForm)
		{
			// Removes every header and grid table of earlier tabs, so that re-adding tables under
			// the same names later does not collide. The names are collected into a list first
			// because removing while enumerating the live collection would invalidate the
			// enumeration.
			parentForm.Data.Tables.Cast<DataTable>()
				.Where(t => t.TableName.StartsWith(HeaderPrefix) || t.TableName.StartsWith(FieldsPrefix))
				.Select(t => t.TableName)
				.ToList().ForEach(parentForm.Data.Tables.Remove);

			// Tabs are removed by name after the data tables are gone. The section names are also
			// copied to a list before removal for the same enumeration reason.
			parentForm.Sections.Where(t => t.SectionName.StartsWith(TabPrefix))
				.Select(t => t.SectionName).ToList().ForEach(parentForm.RemoveTab);
		}

		/// <summary>
		/// Provides the entry point to setup freshly the data grid when the 
		/// selected master file has changed.
		/// </summary>
		/// <param name="parentForm">The specified <see cref="IForm"/> to work with.</param>
		/// <param name="selectedMasterFile">The specified selected <see cref="IUiMasterFile"/>.</param>
		public static void RefreshMasterFile(IForm parentForm, IUiMasterFile selectedMasterFile)
		{
			// Always clears first, so a null selection leaves the form with no master file tabs at
			// all.
			Clean(parentForm);
			if (selectedMasterFile != null)
			{
				// The main master file tab gets no header checkbox and its grid can always mark
				// rows, because this sheet is always part of the template.
				ISection masterFileSection = parentForm.AddTab(TabPrefix + selectedMasterFile.MasterFileName);
				masterFileSection.Title = selectedMasterFile.DisplayName;
				CreateEditableDataGrid(parentForm, selectedMasterFile, masterFileSection, true);

				foreach (IUiRelatedMasterFile relatedMasterFile in selectedMasterFile.RelatedMasterFiles)
				{
					ISection newSection = parentForm.AddTab(TabPrefix + relatedMasterFile.MasterFileName);
					newSection.Title = relatedMasterFile.DisplayName;
					// A related sheet starts selected only when it is mandatory. This matches the
					// header checkbox, which CreateTabHeaderSection sets to "1" and read-only for
					// mandatory sheets.
					relatedMasterFile.IsSelected = relatedMasterFile.Mandatory;
					CreateTabHeaderSection(parentForm, relatedMasterFile, newSection, relatedMasterFile.Mandatory);
					// Rows can only be marked on mandatory sheets at first. ApplyTemplate later
					// changes CanMarkRows from the sheet's Selected flag.
					CreateEditableDataGrid(parentForm, relatedMasterFile, newSection, relatedMasterFile.Mandatory);
				}

				foreach (IUiFlexiGroup flexigroup in selectedMasterFile.FlexiGroups)
				{
					ISection newSection = parentForm.AddTab(TabPrefix + flexigroup.MasterFileName);
					newSection.Title = flexigroup.DisplayName;
					// Flexi groups follow the same rule as related master files: selected and
					// markable only when mandatory.
					flexigroup.IsSelected = flexigroup.Mandatory;
					CreateTabHeaderSection(parentForm, flexigroup, newSection, flexigroup.Mandatory);
					CreateEditableDataGrid(parentForm, flexigroup, newSection, flexigroup.Mandatory);
				}
			}
		}

		/// <summary>
		/// Provide the underlying implementation to add tab header section
		/// in the specified tab section by using the specified master file.
		/// </summary>
		/// <param name="formObj">The object of <see cref="IForm"/> to work with.</param>
		/// <param name="masterFileBase">The specified base master file object.</param>
		/// <param name="tabSection">The tab section object to add header to.</param>
		/// <param name="mandatory">Indicates whether the specified tab and corresponsing fields are mandatory.</param>
		private static void CreateTabHeaderSection(IForm formObj, IUiMasterFileBase masterFileBase, ISection tabSection, bool mandatory)
		{
			// The section name doubles as the DataTable name. ApplyTemplate rebuilds it from
			// HeaderPrefix plus the sheet name, so both prefixes and names must stay in step.
			ISection headerSection = tabSection.AddSection(HeaderPrefix + masterFileBase.MasterFileName);
			headerSection.SectionType = SectionType.InputGroup;
			headerSection.TableName = headerSection.SectionName;

			IField boolField = headerSection.AddField(ActivateCheckboxField);
			boolField.Title = "Include this sheet";
			boolField.ControlType = ControlType.Checkbox;
			boolField.HasValidation = true;
			// A mandatory sheet cannot be switched off, so its checkbox is locked.
			boolField.IsReadOnly = mandatory;

			DataTable headerTable = new DataTable(headerSection.TableName)
			{
				Columns =
				{
					new DataColumn(ActivateCheckboxField, typeof(string))
				}
			};
			formObj.Data.Tables.Add(headerTable);

			DataRow dataRow = formObj.Data.Tables[headerSection.TableName].NewRow();
			// The checkbox column is a string holding "1" or "0" rather than a bool. Its value is
			// derived from the read-only state, so it is "1" exactly when the sheet is mandatory.
			dataRow[ActivateCheckboxField] = boolField.IsReadOnly ? "1" : "0";
			formObj.Data.Tables[headerSection.TableName].Rows.Add(dataRow);
		}

		/// <summary>
		/// Provide the underlying implementation to add fields below
		/// input group with default provided data table name.
		/// </summary>
		/// <param name="formObj">The object of <see cref="IForm"/> to work with.</param>
		/// <param name="masterFileBase">The specified base master file object.</param>
		/// <param name="tabSection">The tab section object to add header to.</param>
		private static void CreateEditableDataGrid(IForm formObj, IUiMasterFileBase masterFileBase, ISection tabSection, bool canMark)
		{
			ISection gridSection = tabSection.AddSection(FieldsPrefix + masterFileBase.MasterFileName);
			gridSection.SectionType = SectionType.Grid;
			gridSection.TableName = gridSection.SectionName;
			// CanMarkRows controls whether the user may toggle the selection column, while the
			// grid cells themselves stay read-only.
			gridSection.CanMarkRows = canMark;
			// Raises the row-marked event, which ValidateFieldSelected handles to keep mandatory
			// fields selected.
			gridSection.OnRowMarked = true;

			gridSection.IsReadOnly = true;

			// The hidden master file and field name columns let the row-marked handler map a row
			// back to its IUiField without relying on display text.
			IField masterFileField = gridSection.AddField(MasterFileName);
			masterFileField.ControlType = ControlType.Label;
			masterFileField.IsHidden = true;

			IField fieldNameField = gridSection.AddField(FieldNameField);
			fieldNameField.ControlType = ControlType.Label;
			fieldNameField.IsHidden = true;

			IField displayNameField = gridSection.AddField(DisplayNameField);
			displayNameField.Title = "Field name";
			displayNameField.ControlType = ControlType.Label;
			displayNameField.IsNotSortable = true;

			IField databaseNameField = gridSection.AddField(DatabaseName);
			databaseNameField.Title = "Table field";
			databaseNameField.ControlType = ControlType.Label;
			databaseNameField.IsNotSortable = true;

			IField descriptionField = gridSection.AddField(DescriptionField);
			descriptionField.Title = "Description";
			descriptionField.ControlType = ControlType.Label;
			descriptionField.IsNotSortable = true;

			// The SelectedColumn name is used as the grid's mark column. Its bool type is required
			// because the handlers cast it directly with (bool).
			DataTable dataGridTable = new DataTable(gridSection.TableName)
			{
				Columns =
				{
					new DataColumn(SelectedColumn, typeof(bool)),
					new DataColumn(MasterFileName, typeof(string)),
					new DataColumn(FieldNameField, typeof(string)),
					new DataColumn(DisplayNameField, typeof(string)),
					new DataColumn(DatabaseName, typeof(string)),
					new DataColumn(DescriptionField, typeof(string)),
				}
			};
			formObj.Data.Tables.Add(dataGridTable);
			// Fields marked Hidden never get a row, so neither the row-marked handler nor
			// ApplyTemplate can select them through the grid.
			foreach (IUiField field in masterFileBase.Fields.Where(t => t.Hidden == false))
			{
				// Just defensive code.
				// But the master file definition system currently allows
				// master files (e.g. in core) to contain mandatory fields that are
				// hidden in the mobile app, etc. This is only a protection for values that get set
				// silently without the user knowing, e.g. company.
				if (field.Mandatory != Mandatory.Never || field.DefaultChecked)
				{
					field.IsSelected = true;
				}
				DataRow dataRow = formObj.Data.Tables[gridSection.TableName].NewRow();
				// The row reflects IsSelected after the mandatory or default check above, so a
				// mandatory field always appears ticked.
				dataRow[SelectedColumn] = field.IsSelected;
				dataRow[MasterFileName] = masterFileBase.MasterFileName;
				dataRow[FieldNameField] = field.FieldName;
				dataRow[DisplayNameField] = field.DisplayName;
				dataRow[DatabaseName] = field.DatabaseName;
				dataRow[DescriptionField] = field.Description;

				formObj.Data.Tables[gridSection.TableName].Rows.Add(dataRow);
			}
		}

		/// <summary>
		/// Provides the entry point for validating single and all field activation in the
		/// specified row marked agrument in which form and selected master file is provided.
		/// </summary>
		/// <param name="e">The specified row marked event arguments.</param>
		/// <param name="selectedMasterFile">The selected master file object (article master file).</param>
		/// <param name="form">The object of topgen dynamic form.</param>
		public static void ValidateFieldSelected(RowMarkedEventArgs e, IUiMasterFile selectedMasterFile, IForm form)
		{
			// A null Row is treated as a mark-all or unmark-all on the table named in the event,
			// so every row in that table is re-checked.
			if (e.Row != null)
			{
				bool ischecked = (bool)e.Row[SelectedColumn];
				string masterFileName = e.Row[MasterFileName].ToString();
				string fieldName = e.Row[FieldNameField].ToString();
				// Rows whose master file name is not the selected file, a related file or a flexi
				// group are ignored.
				IUiMasterFileBase uiMasterFileBase = GetMasterFileObject(masterFileName, selectedMasterFile);
				if (uiMasterFileBase != null)
				{
					ValidateFieldSelected(e, uiMasterFileBase, fieldName, ischecked);
				}
			}
			else
			{
				foreach (DataRow tableRow in form.Data.Tables[e.TableName].Select())
				{
					// The cast throws if the value is DBNull. Rows created here always set it, so
					// it is never DBNull for them.
					bool ischecked = (bool)tableRow[SelectedColumn];
					string masterFileName = tableRow[MasterFileName].ToString();
					string fieldName = tableRow[FieldNameField].ToString();
					IUiMasterFileBase uiMasterFileBase = GetMasterFileObject(masterFileName, selectedMasterFile);
					if (uiMasterFileBase != null)
					{
						ValidateFieldSelected(tableRow, uiMasterFileBase, fieldName, ischecked);
					}
				}
			}
		}

		/// <summary>
		/// Supporting method which enables the selection of fields to be changed based on
		/// certain activation or deactivation of a field. This method invokes for a single
		/// operation for a specified field.
		/// </summary>
		/// <param name="e">The specified row marked event arguments.</param>
		/// <param name="uiMasterFileBase">Specified object of custom <see cref="IUiMasterFileBase"/>.</param>
		/// <param name="fieldName">The specified field name.</param>
		/// <param name="checked">Indicator in the specified database to check for ativation field.</param>
		private static void ValidateFieldSelected(RowMarkedEventArgs e, IUiMasterFileBase uiMasterFileBase, string fieldName, bool @checked)
		{
			IUiField dependentField = uiMasterFileBase.Fields.FirstOrDefault(x => x.FieldName == fieldName);
			if (dependentField != null)
			{
				// Only optional fields follow the user's choice. For any other Mandatory value the
				// row is re-ticked and the model selection is left as it is, so unticking a
				// mandatory field is undone.
				if (dependentField.Mandatory == Mandatory.Never)
				{
					dependentField.IsSelected = @checked;
				}
				else
				{
					e.Row[SelectedColumn] = true;
				}
			}
		}

		/// <summary>
		/// Supporting method which enables the selection of fields to be changed based on
		/// certain activation or deactivation of a field. This method invokes for a single
		/// operation for a specified field.
		/// </summary>
		/// <param name="dataRow">The specified row object.</param>
		/// <param name="uiMasterFileBase">Specified object of custom <see cref="IUiMasterFileBase"/>.</param>
		/// <param name="fieldName">The specified field name.</param>
		/// <param name="checked">Indicator in the specified database to check for ativation field.</param>
		private static void ValidateFieldSelected(DataRow dataRow, IUiMasterFileBase uiMasterFileBase, string fieldName, bool @checked)
		{
			IUiField dependentField = uiMasterFileBase.Fields.FirstOrDefault(x => x.FieldName == fieldName);
			if (dependentField != null)
			{
				if (dependentField.Mandatory == Mandatory.Never)
				{
					dependentField.IsSelected = @checked;
				}
				else
				{
					dataRow[SelectedColumn] = true;
				}
			}
		}

		/// <summary>
		/// Provide the implementation to fetch <see cref="IUiMasterFileBase"/> object for a
		/// specified master file name by using the existing <see cref="IUiMasterFile"/> object.
		/// This object is dependent type object in <see cref="IUiMasterFile"/> object, represented
		/// as lower derivatvies in the derivation tree.
		/// </summary>
		/// <param name="currentMasterFile">The specified current selection of master file; represented
		/// as string convention name.</param>
		/// <param name="selectedMasterFile">The specified parent <see cref="IUiMasterFile"/>.</param>
		/// <returns>An object of <see cref="IUiMasterFileBase"/> containing the definition based
		/// on the specified master name and the current <see cref="IUiMasterFile"/>.</returns>
		private static IUiMasterFileBase GetMasterFileObject(string currentMasterFile, IUiMasterFile selectedMasterFile)
		{
			IUiMasterFileBase uiMasterFileBase = null;
			// Lookup order is main file, then related files, then flexi groups. The first name
			// match wins, so a name shared across these groups resolves to the earlier one.
			bool existAsChild = selectedMasterFile.MasterFileName == currentMasterFile;
			if (existAsChild)
			{
				uiMasterFileBase = selectedMasterFile;
			}
			else if (selectedMasterFile.RelatedMasterFiles.Any(x => x.MasterFileName == currentMasterFile))
			{
				uiMasterFileBase = selectedMasterFile.RelatedMasterFiles.First(x => x.MasterFileName == currentMasterFile);
			}
			else if (selectedMasterFile.FlexiGroups.Any(x => x.MasterFileName == currentMasterFile))
			{
				uiMasterFileBase = selectedMasterFile.FlexiGroups.First(x => x.MasterFileName == currentMasterFile);
			}

			return uiMasterFileBase;
		}

		/// <summary>
		/// Applies the data in the grid based on the selected template for the master file.
		/// </summary>
		/// <param name="form">The dynamic form object.</param>
		/// <param name="selectedMasterFile">Object of the current selected master file.</param>
		/// <param name="sheets">Collection of template sheets in the selected master file.</param>
		public static void ApplyTemplate(IForm form, IUiMasterFile selectedMasterFile, List<Sheet> sheets)
		{
			// Only the first sheet skips the header checkbox update. This assumes the first sheet
			// is the main master file tab, which has no header table.
			bool includeHeaderField = true;
			foreach (Sheet sheet in sheets)
			{
				string tabSectionName = TabPrefix + sheet.Name;
				string headerSectionName = HeaderPrefix + sheet.Name;
				string gridSectionName = FieldsPrefix + sheet.Name;

				// This can return null for a sheet name not in the current master file.
				// Such a sheet has no tab in this form, so it is skipped.
				var uiMasterFileBase = GetMasterFileObject(sheet.Name, selectedMasterFile);
				if (uiMasterFileBase == null)
				{
					includeHeaderField = false;
					continue;
				}
				// The tables and sections must already exist from RefreshMasterFile for this
				// master file, because the header table is indexed by name.
				ApplyTabHeaderSection(form, selectedMasterFile, includeHeaderField, sheet, headerSectionName);
				ApplyDataGridSection(form, sheet.Fields, uiMasterFileBase, gridSectionName);
				ApplyDatGridInTabSection(form, sheet, tabSectionName, gridSectionName);
				includeHeaderField = false; // if more than one sheet is provided, only keep that in the first tab
			}
		}

		/// <summary>
		/// Render the behavior to change the selection of the tab header section which enables the 
		/// user to add and remove the tabs based on user selection. 
		/// </summary>
		/// <param name="formObj">The form object to work with..</param>
		/// <param name="masterFile">The object of default master file.</param>
		/// <param name="includeHeaderField">Flag to determine whether the header field is selected or not.</param>
		/// <param name="sheet">Object of the sheet created by a template.</param>
		/// <param name="headerSectionName">The specified header section name.</param>
		private static void ApplyTabHeaderSection(IForm formObj, IUiMasterFile masterFile, bool includeHeaderField, Sheet sheet, 
			string headerSectionName)
		{
			if (!includeHeaderField)
			{
				// Mandatory sheets stay included whatever the template says, since their checkbox is locked.
				bool mandatorySheet = masterFile.RelatedMasterFiles.Any(x => x.MasterFileName == sheet.Name && x.Mandatory)
					|| masterFile.FlexiGroups.Any(x => x.MasterFileName == sheet.Name && x.Mandatory);
				formObj.Data.Tables[headerSectionName].Rows[0][ActivateCheckboxField] = sheet.Selected || mandatorySheet ? "1" : "0";
			}
			IUiRelatedMasterFile selectedRelatedMasterFile =
				masterFile.RelatedMasterFiles.FirstOrDefault(x => x.MasterFileName == sheet.Name);

			if (selectedRelatedMasterFile != null)
			{
				selectedRelatedMasterFile.IsSelected = sheet.Selected || selectedRelatedMasterFile.Mandatory;
			}

			IUiFlexiGroup selectedGroupMasterFile =
				masterFile.FlexiGroups.FirstOrDefault(x => x.MasterFileName == sheet.Name);

			if (selectedGroupMasterFile != null)
			{
				selectedGroupMasterFile.IsSelected = sheet.Selected || selectedGroupMasterFile.Mandatory;
			}
		}

		/// <summary>
		/// Activates or inactiveates the selected/unselected data grid tab.
		/// </summary>
		/// <param name="formObj">The dynamic form object..</param>
		/// <param name="sheet">Object of the sheet created by a template.</param>
		/// <param name="tabSectionName">The name of the tab section.</param>
		/// <param name="gridSectionName">The name of the data grid view..</param>
		private static void ApplyDatGridInTabSection(IForm formObj, Sheet sheet, string tabSectionName, string gridSectionName)
		{
			// The null-conditional allows for a tab that is missing from the form. In that case
			// the template's selection for that sheet is simply not applied to the grid.
			ISection tabSection = formObj.GetSection(tabSectionName)?.Sections
				.FirstOrDefault(t => t.SectionName == gridSectionName);
			if (tabSection != null)
			{
				tabSection.CanMarkRows = sheet.Selected;
			}
		}

		/// <summary>
		/// Select fields in the data grid for use in the import template based on the selected template.
		/// </summary>
		/// <param name="formObj">The dynamic form object.</param>
		/// <param name="fields">The fields in the selected template.</param>
		/// <param name="uiMasterFileBase">The selected master file(s).</param>
		/// <param name="gridSectionName">The name of the data grid view.</param>
		private static void ApplyDataGridSection(IForm formObj, IEnumerable<Field> fields, IUiMasterFileBase uiMasterFileBase, string gridSectionName)
		{
			foreach (Field field in fields)
			{
				// Single quotes are doubled so that a field name containing an apostrophe does not
				// break the DataTable.Select filter expression. For example, O'Neil becomes
				// 'O''Neil'.
				DataRow tableRow = formObj.Data.Tables[gridSectionName].Select("fieldName = '" + field.FieldName?.Replace("'", "''") + "'")?
					.FirstOrDefault();
				if (tableRow != null)
				{
					// A template value is applied as is, even for a mandatory field. Only the
					// row-marked handler re-ticks mandatory fields.
					tableRow[SelectedColumn] = field.Selected;
				}
				IUiField uiField = uiMasterFileBase.Fields.FirstOrDefault(x => x.FieldName == field.FieldName);
				if (uiField != null)
				{
					uiField.IsSelected = field.Selected;
				}
			}
		}
	}
}
