/*
 * Builds a tabbed field-selection UI with one tab for a master file and further tabs for its
 * related master files and flexi groups. Each tab holds a grid of field rows with a checkbox
 * column and a select-all checkbox; child tabs also get a select checkbox that turns the tab's
 * other controls on or off. LoadMasterFile or LoadCombinedMasterFile clears and rebuilds the tabs
 * and then applies mandatory states, and ApplySheetSelections later restores saved choices by
 * matching tab and field names. SetRetrieveButton must be called before loading, because the load
 * methods and the select handler write that control's Enabled flag. Leaving a tab runs
 * ValidateDeselecting, which can cancel the switch and show a warning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface.Structures.UI;

public sealed class MasterFileTabControl : TabControl
{
    public MasterFileTabControl()
    {
        // Only MasterFileTab pages are validated; flexi group tabs are plain TabPage instances, so
        // leaving one is never checked here.
        Deselecting += (sender, e) =>
        {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                var tabPage = tabControl.SelectedTab as MasterFileTab;
                if (tabPage != null)
                {
                    ValidateDeselecting(e, tabPage);
                }
            }
        };
    }

    /// <summary>
    /// Shared by the load methods and OnSelectCheckBoxChanged, which only read and write its
    /// Enabled flag.
    /// </summary>
    private FilterGrid retrieveButton;

    public FilterGrid GetRetrieveButton()
    {
        return retrieveButton;
    }

    public void SetRetrieveButton(FilterGrid btnApply)
    {
        retrieveButton = btnApply;
    }

    public void LoadMasterFile(IUiMasterFile ddef)
    {
        if (ddef != null)
        {
            GetRetrieveButton().Enabled = ddef.AllowRetrieve;
            // With &=, a false AllowRetrieve stays false whatever TableExists returns; the button
            // is enabled only when both are true.
            GetRetrieveButton().Enabled &= MasterFileRules.TableExists(new[] { ddef.MasterFileName });

            // Clearing first makes a reload replace the old tabs. The adds below set tab order:
            // main file, then related files, then flexi groups.
            TabPages.Clear();
            TabPages.Add(CreateMasterFileTab(ddef));

            AddRelatedMasterFileTabs(ddef);
            AddFlexiGroupTabs(ddef);

            // Runs after every tab is added, because it walks the whole TabPages collection.
            ApplyMandatoryStates(ddef);
        }
    }

    public void LoadCombinedMasterFile(IUiCombinedMasterFile cmf)
    {
        if (cmf != null)
        {
            // The combined view disables retrieval outright and appends each master file's tab
            // group in turn.
            GetRetrieveButton().Enabled = false;
            TabPages.Clear();
            foreach (var ddef in cmf.MasterFiles)
            {
                TabPages.Add(CreateMasterFileTab(ddef));

                AddRelatedMasterFileTabs(ddef);
                AddFlexiGroupTabs(ddef);

                ApplyMandatoryStates(ddef);
            }
        }
    }

    /// <summary>
    /// Tabs without a select checkbox, such as the main master-file tab, are skipped. A child tab
    /// is matched by name to a related file or flexi group; a mandatory one gets its checkbox
    /// disabled and checked. Single throws if two related files share a name, while First takes the
    /// first matching flexi group.
    /// </summary>
    public void ApplyMandatoryStates(IUiMasterFile ddef)
    {
        foreach (var tab in TabPages)
        {
            var tabPage = (TabPage) tab;
            var selectCheckBox = CollectionHelper.FirstOrNull<Control>(tabPage.Controls.Find(ResourceStrings.GetString(-994840297), false)) as CheckBox;

            if (selectCheckBox != null)
            {
                if (ddef.RelatedMasterFiles.Any(a => a.MasterFileName == tabPage.Name))
                {
                    var relMasterFile = ddef.RelatedMasterFiles.Single(a => a.MasterFileName == tabPage.Name);
                    selectCheckBox.Enabled = !relMasterFile.Mandatory;
                    selectCheckBox.Checked = relMasterFile.Mandatory || relMasterFile.IsSelected;
                }
                else if (ddef.FlexiGroups.Any(a => a.FlexiGroupName == tabPage.Name))
                {
                    var flexiGroup = ddef.FlexiGroups.First(a => a.FlexiGroupName == tabPage.Name);
                    selectCheckBox.Enabled = !flexiGroup.Mandatory;
                    selectCheckBox.Checked = flexiGroup.Mandatory || flexiGroup.IsSelected;
                }

                // The grid is found by its resource-string name among the tab's direct children
                // only.
                var dgv = tabPage.Controls.Find(ResourceStrings.GetString(-994840283), false).First() as DataGridView;

                for (var i = 1; i < dgv?.Rows.Count; i++)
                {
                    if (dgv.Rows[i] is FieldRow dgvRow)
                    {
                        if (BooleanConverter.ToBoolean(dgvRow.Field.Mandatory))
                        {
                            SelectMandatoryRow(dgvRow, true);
                        }
                        else
                        {
                            dgvRow.ReadOnly = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each sheet must match a tab by name, or First throws. Fields absent from the grid are
    /// ignored. Setting Checked raises OnSelectCheckBoxChanged when the value changes, and writing
    /// cell 0 raises OnCellValueChanged, which passes the value to the row.
    /// </summary>
    public void ApplySheetSelections(List<Sheet> sheets)
    {
        foreach (var sheet in sheets)
        {
            var tabPage = TabPages.Cast<TabPage>().First(tb => tb.Name == sheet.Name);

            var selectCheckBox = CollectionHelper.FirstOrNull<Control>(tabPage.Controls.Find(ResourceStrings.GetString(-994840297), false)) as CheckBox;
            if (selectCheckBox != null) selectCheckBox.Checked = sheet.Selected;

            var dgv = tabPage.Controls.Find(ResourceStrings.GetString(-994840283), false).First() as DataGridView;
            foreach (var field in sheet.Fields)
            {
                var row = dgv?.Rows.Cast<FieldRow>().FirstOrDefault(r => r.Field.FieldName == field.FieldName);
                if (row != null)
                {
                    row.Cells[0].Value = field.Selected;
                }
            }
        }
    }

    private void AddRelatedMasterFileTabs(IUiMasterFile ddef)
    {
        foreach (var item in ddef.RelatedMasterFiles)
        {
            TabPages.Add(CreateMasterFileTab(item));
        }
    }

    private void AddFlexiGroupTabs(IUiMasterFile ddef)
    {
        foreach (var item in ddef.FlexiGroups)
        {
            TabPages.Add(CreateFlexiGroupTab(item));
        }
    }

    /// <summary>
    /// Used for the main file and for related files. The definition is stored on the tab so
    /// ValidateDeselecting can read it later.
    /// </summary>
    private MasterFileTab CreateMasterFileTab(IUiMasterFileBase ddef)
    {
        var tabPage = new MasterFileTab
        {
            Text = ddef.DisplayName,
            Name = ddef.MasterFileName,
            Size = new Size(Width, Height)
        };

        tabPage.SetMasterFileBase(ddef);

        AddMasterFileControls(ddef, tabPage);
        return tabPage;
    }

    private TabPage CreateFlexiGroupTab(IUiFlexiGroup fg)
    {
        var tabPage = new TabPage
        {
            Text = fg.DisplayName,
            Name = fg.FlexiGroupName,
            Size = new Size(Width, Height)
        };
        AddFlexiGroupControls(fg, tabPage);
        return tabPage;
    }

    /// <summary>
    /// The checkbox starts checked when the item is mandatory or already selected, and it is
    /// disabled when mandatory so the user cannot clear it.
    /// </summary>
    private CheckBox CreateSelectCheckBox<T>(T item, TabPage tabPage)
        where T : IUiMasterFileBase, IUiSelectableMasterFile
    {
        var selectCheckBox = new CheckBox
        {
            Text = ResourceStrings.GetString(-994840270),
            Name = ResourceStrings.GetString(-994840297),
            Location = new Point(13, 5),
            Size = new Size(tabPage.Width - 30, 30)
        };
        selectCheckBox.CheckState = item.Mandatory
            ? CheckState.Checked
            : item.IsSelected ? CheckState.Checked : CheckState.Unchecked;
        selectCheckBox.Enabled = !item.Mandatory;

        // Runs after the check state is read. A mandatory item is marked selected, and a
        // non-mandatory item keeps any earlier selection.
        item.IsSelected = item.Mandatory || item.IsSelected;

        // Subscribed after the initial state is set, so building the checkbox does not run the
        // handler.
        selectCheckBox.CheckedChanged += (sender, e) => OnSelectCheckBoxChanged(sender, item);

        return selectCheckBox;
    }

    private void AddFlexiGroupControls(IUiFlexiGroup fg, TabPage tabPage)
    {
        // Hidden fields get no row. Passing true places the grid below the select checkbox.
        var dgv = CreateFieldGrid(fg.FlexiFields.Where(a => !a.Hidden), tabPage, true);
        // The grid is usable only while the group is mandatory or selected; the select-all
        // checkbox copies this state.
        dgv.Enabled = fg.Mandatory || fg.IsSelected;

        var selectCheckBox = CreateSelectCheckBox(fg, tabPage);

        var checkBox = CreateSelectAllCheckBox(true);
        checkBox.CheckedChanged += (sender, e) => SelectAllRows(sender, dgv);
        checkBox.Enabled = dgv.Enabled;

        tabPage.Controls.Add(dgv);
        tabPage.Controls.Add(checkBox);
        if (selectCheckBox != null) tabPage.Controls.Add(selectCheckBox);

        // The select-all checkbox at (15,43) sits over the grid at (10,40), on the header of the
        // checkbox column, so it must be in front of the grid.
        checkBox.BringToFront();
    }

    private void AddMasterFileControls(IUiMasterFileBase ddef, TabPage tabPage)
    {
        // Only related master files count as children. The main tab gets no select checkbox, and
        // its grid keeps the default enabled state.
        var isChild = ddef is IUiRelatedMasterFile;

        var dgv = CreateFieldGrid(ddef.Fields.Where(a => !a.Hidden), tabPage, isChild);

        CheckBox selectCheckBox = null;
        if (isChild)
        {
            selectCheckBox = CreateSelectCheckBox((IUiRelatedMasterFile) ddef, tabPage);

            if (((IUiRelatedMasterFile) ddef).Mandatory)
            {
                dgv.Enabled = true;
            }
            else
            {
                // In this branch Mandatory is false, so the grid is enabled only when the related
                // file is selected.
                dgv.Enabled = ((IUiRelatedMasterFile) ddef).Mandatory || ((IUiRelatedMasterFile) ddef).IsSelected;
            }
        }

        var checkBox = CreateSelectAllCheckBox(isChild);
        checkBox.CheckedChanged += (sender, e) => SelectAllRows(sender, dgv);
        checkBox.Enabled = dgv.Enabled;

        tabPage.Controls.Add(dgv);
        tabPage.Controls.Add(checkBox);
        if (selectCheckBox != null) tabPage.Controls.Add(selectCheckBox);

        checkBox.BringToFront();
    }

    private DataGridView CreateFieldGrid(IEnumerable<IUiField> fields, TabPage tabPage, bool isChild)
    {
        var dgv = CreateDataGridView(tabPage, isChild);
        // The index i matches the row index because rows are added in order to a new, empty grid.
        foreach (var field in fields.Select((f, i) => new { i, value = f }))
        {
            var dgvr = new FieldRow(field.value, dgv);

            dgv.Rows.Add(dgvr);

            // Rows whose Mandatory value converts to true are marked and made read-only. Other
            // rows are preselected only when DefaultChecked is set and the mode is
            // MandatoryMode.Never.
            if (BooleanConverter.ToBoolean(field.value.Mandatory))
            {
                ((FieldRow) dgv.Rows[field.i]).SetMandatory(true);
                dgv.Rows[field.i].ReadOnly = true;
            }
            else if (field.value.DefaultChecked && field.value.Mandatory == MandatoryMode.Never)
            {
                ((FieldRow) dgv.Rows[field.i]).SetSelected(true);
            }
        }

        dgv.EnabledChanged += OnGridEnabledChanged;

        return dgv;
    }

    private DataGridView CreateDataGridView(TabPage tabPage, bool isChild)
    {
        var dgv = new DataGridView
        {
            Name = ResourceStrings.GetString(-994840283)
        };
        // Child grids start at y=40 and are 70 pixels shorter, leaving a band at the top for the
        // 30-pixel select checkbox at y=5. Main grids start at y=10 and are 40 pixels shorter.
        dgv.Size = isChild ? new Size(tabPage.Width - 30, tabPage.Height - 70) : new Size(tabPage.Width - 30, tabPage.Height - 40);
        // Copies this control's font size, style and unit, but takes the font family from a
        // resource string.
        dgv.Font = new Font(ResourceStrings.GetString(-994839845), Font.Size, Font.Style, Font.Unit, Font.GdiCharSet, Font.GdiVerticalFont);
        dgv.Location = isChild ? new Point(10, 40) : new Point(10, 10);
        dgv.AllowUserToAddRows = false;
        dgv.AllowUserToDeleteRows = false;
        dgv.AllowDrop = false;
        dgv.AllowUserToOrderColumns = false;
        dgv.AllowUserToResizeRows = false;
        dgv.AllowUserToResizeColumns = false;
        dgv.ScrollBars = ScrollBars.Vertical;
        dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
        dgv.RowHeadersVisible = false;
        dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

        // Commits a checkbox click at once, so CellValueChanged fires on the click and not only
        // when the cell loses focus.
        dgv.CurrentCellDirtyStateChanged += OnCurrentCellDirtyStateChanged;

        // Column 0 holds the selection checkbox that the handlers read through Cells[0]; the other
        // three columns are read-only text.
        dgv.Columns.Add(new DataGridViewColumn
        {
            HeaderText = string.Empty,
            Name = ResourceStrings.GetString(-994839830),
            CellTemplate = new DataGridViewCheckBoxCell(),
            Width = 25,
            Resizable = DataGridViewTriState.False
        });

        dgv.Columns.Add(new DataGridViewColumn
        {
            HeaderText = ResourceStrings.GetString(-994839811),
            Name = ResourceStrings.GetString(-994839811),
            CellTemplate = new DataGridViewTextBoxCell(),
            ReadOnly = true,
            Width = 170
        });

        dgv.Columns.Add(new DataGridViewColumn
        {
            HeaderText = ResourceStrings.GetString(-994839926),
            Name = ResourceStrings.GetString(-994839912),
            CellTemplate = new DataGridViewTextBoxCell(),
            ReadOnly = true,
            Width = 100
        });

        dgv.Columns.Add(new DataGridViewColumn
        {
            HeaderText = ResourceStrings.GetString(-994839901),
            Name = ResourceStrings.GetString(-994839901),
            CellTemplate = new DataGridViewTextBoxCell(),
            ReadOnly = true,
            Width = 357
        });

        dgv.CellValueChanged += OnCellValueChanged;

        return dgv;
    }

    private static CheckBox CreateSelectAllCheckBox(bool isChild)
    {
        var checkBox = new CheckBox
        {
            Name = ResourceStrings.GetString(-994839888),
            Location = isChild ? new Point(15, 43) : new Point(15, 13),
            Size = new Size(15, 20)
        };

        // The tooltip is not stored; it is created only to attach its text to the checkbox.
        new ToolTip
        {
            AutoPopDelay = 5000,
            InitialDelay = 500,
            ReshowDelay = 500,
            ShowAlways = false
        }.SetToolTip(checkBox, ResourceStrings.GetString(-994839995));
        return checkBox;
    }

    /// <summary>
    /// Every row is set to the select-all checkbox's state, and any sender that is not a CheckBox
    /// clears them all.
    /// </summary>
    private static void SelectAllRows(object sender, DataGridView dgv)
    {
        foreach (FieldRow row in dgv.Rows)
        {
            var control = sender as CheckBox;
            row.SetSelected(control != null && control.Checked);
        }
    }

    /// <summary>
    /// Stores the choice on the item, then updates retrieval only when the owning master file
    /// allows it. Example: owner allows retrieval and the group does not; checking gives !true ||
    /// false = false, and unchecking gives true. The last toggled item decides the button state.
    /// </summary>
    private void OnSelectCheckBoxChanged<T>(object sender, T item)
        where T : IUiMasterFileBase, IUiSelectableMasterFile
    {
        var selectCheckBox = (CheckBox) sender;
        item.IsSelected = selectCheckBox.Checked;

        if (item is IUiFlexiGroup fg)
        {
            if (fg.OwnerMasterFile.AllowRetrieve)
            {
                GetRetrieveButton().Enabled = !fg.IsSelected || fg.AllowRetrieve;
            }
        }
        else
        {
            var rmf = (IUiRelatedMasterFile) item;
            if (rmf.ParentMasterFile.AllowRetrieve)
            {
                GetRetrieveButton().Enabled = !rmf.IsSelected || rmf.AllowRetrieve;
            }
        }

        // Every sibling control except the select checkbox follows its state. The grid's
        // EnabledChanged handler then recolors the text.
        for (var i = 0; i < selectCheckBox.Parent.Controls.Count; i++)
        {
            if (selectCheckBox.Parent.Controls[i].Name != selectCheckBox.Name)
            {
                selectCheckBox.Parent.Controls[i].Enabled = selectCheckBox.Checked;
            }
        }
    }

    private static void OnGridEnabledChanged(object sender, EventArgs e)
    {
        var dgv = (DataGridView) sender;
        // Text is opaque black when enabled and gray when disabled.
        dgv.ForeColor = dgv.Enabled ? Color.FromArgb(255, 0, 0, 0) : Color.Gray;
    }

    private void OnCurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
        var dataGridView = (DataGridView) sender;
        if (dataGridView.IsCurrentCellDirty)
        {
            dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
    }

    private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        // Only the checkbox column counts; header events arrive with RowIndex -1.
        if (e.ColumnIndex == 0 && e.RowIndex > -1)
        {
            var dataGridView = (DataGridView) sender;
            var selected = (bool) dataGridView.Rows[e.RowIndex].Cells[0].Value;
            var row = (FieldRow) dataGridView.Rows[e.RowIndex];

            // A mandatory row's edit is cancelled, and the new value never reaches SetSelected.
            if (BooleanConverter.ToBoolean(row.Field.Mandatory))
            {
                dataGridView.CancelEdit();
                return;
            }

            row.SetSelected(selected);
            dataGridView.EndEdit();
        }
    }

    /// <summary>
    /// Locks the row and writes the cell. The resulting CellValueChanged returns early because the
    /// row is mandatory.
    /// </summary>
    private static void SelectMandatoryRow(FieldRow dgvRow, bool selected)
    {
        dgvRow.ReadOnly = true;
        dgvRow.Cells[0].Value = selected;
        dgvRow.Field.IsSelected = true;
    }

    private void ValidateDeselecting(TabControlCancelEventArgs e, MasterFileTab tabPage)
    {
        // Recursive search; Single throws unless the tab holds exactly one control with the grid's
        // name.
        var dgv = (DataGridView) tabPage.Controls.Find(ResourceStrings.GetString(-994840283), true).Single();
        var isSelected = false;

        var selectCheckBox = (CheckBox) CollectionHelper.FirstOrNull<Control>(tabPage.Controls.Find(ResourceStrings.GetString(-994840297), true));
        if (selectCheckBox != null)
        {
            isSelected = (selectCheckBox.CheckState == CheckState.Checked) || (selectCheckBox.CheckState == CheckState.Indeterminate);
        }

        // Tabs with no select checkbox, or with it unchecked, are never blocked.
        if (!isSelected) return;

        var hasMandatoryFields = dgv.Rows.Cast<FieldRow>().Any(k => k.Field.IsSelected && k.Field.Mandatory != 0);

        var allFieldsAreDefaultUnchecked = dgv.Rows.Cast<FieldRow>().All(r => BooleanConverter.ToBoolean(r.Field.Mandatory));

        // Blocks leaving a selected tab when its definition is missing. It also blocks when not
        // every field is mandatory, no selected field has a non-zero Mandatory mode and the file
        // name differs from the exempt resource name. Example: two fields with Mandatory 0 give
        // false and false, so the switch is cancelled.
        if (tabPage.GetMasterFileBase() == null ||
            (!allFieldsAreDefaultUnchecked &&
             !hasMandatoryFields &&
             (tabPage.GetMasterFileBase().MasterFileName != ResourceStrings.GetString(-994845790))))
        {
            e.Cancel = true;
            DialogService.GetInstance().ShowWarning(ResourceStrings.GetString(-994839982), null);
        }
    }

    /// <summary>
    /// A TabPage that carries the master-file definition it was built from.
    /// </summary>
    private sealed class MasterFileTab : TabPage
    {
        private IUiMasterFileBase masterFileBase;

        public IUiMasterFileBase GetMasterFileBase()
        {
            return masterFileBase;
        }

        public void SetMasterFileBase(IUiMasterFileBase ddef)
        {
            masterFileBase = ddef;
        }
    }
}
