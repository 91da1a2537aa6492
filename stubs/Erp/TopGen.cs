// Stand-in for the ERP SDK (see README): the TopGen screen types the plug-in's controllers call,
// with a working in-memory form that the host (stubs/ErpHost) opens and drives as the ERP would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Agresso.Interface.TopGenExtension
{
    /// <summary>Marks a screen controller; the ERP finds it by the screen id.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TopGenAttribute : Attribute
    {
        public TopGenAttribute(string screenId, string variant, string client, string description)
        {
            ScreenId = screenId;
            Description = description;
        }

        public string ScreenId { get; }
        public string Description { get; }
    }

    /// <summary>Marks the use case that builds a screen's data structure.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TopGenUseCaseAttribute : Attribute
    {
        public TopGenUseCaseAttribute(string screenId, string description)
        {
            ScreenId = screenId;
            Description = description;
        }

        public string ScreenId { get; }
        public string Description { get; }
    }

    public interface IProjectTopGen
    {
        void Initialize(IForm form);
    }

    public enum SectionType { Simple, InputGroup, Grid, Dialog, TreeSection, Tab }

    public enum ControlType { Text, Label, Button, Checkbox, Dropdown, FileUpload }

    public interface IValueDescription
    {
        object Value { get; }
        string Description { get; }
    }

    public interface IValueDescriptionList : IEnumerable<IValueDescription>
    {
        void Add(object value, string description);
    }

    public interface IField
    {
        string Name { get; }
        string Title { get; set; }
        ControlType ControlType { get; set; }
        string Command { get; set; }
        bool IsHidden { get; set; }
        bool IsReadOnly { get; set; }
        bool HasValidation { get; set; }
        bool IsNotSortable { get; set; }
    }

    public interface ITree
    {
        void Clear();
        void AddChild(string text, int image, object tag, string command);
    }

    public interface ISectionCollection : IEnumerable<ISection>
    {
        ISection this[int index] { get; }
        ISection Create(string name, SectionType type);
    }

    public interface ISection
    {
        string SectionName { get; }
        SectionType SectionType { get; set; }
        string TableName { get; set; }
        string Title { get; set; }
        int ContentSize { get; set; }
        bool HideSystemButtons { get; set; }
        bool CanSelectRow { get; set; }
        bool CanMarkRows { get; set; }
        bool OnRowMarked { get; set; }
        bool IsReadOnly { get; set; }
        ISectionCollection Sections { get; }
        ISection AddSection(string name);
        IField AddField(string name);
        IField GetField(string name);
        ITree GetTree();
        void OpenDialog();
        void CloseDialog();
    }

    public interface ICellDecoration
    {
        bool ReadOnly { get; set; }
        void Apply();
    }

    public interface IFormDecorator
    {
        ICellDecoration GetCellDecoration(DataSet data, string tableName, string columnName, int rowIndex);
    }

    public interface IUploadedFile
    {
        string FileName { get; }
        Stream InputStream { get; }
    }

    public class AddRowEventArgs : EventArgs { public string TableName { get; set; } }
    public class ActionEventArgs : EventArgs { public string Action { get; set; } }
    public class ClearEventArgs : EventArgs { }
    public class DeleteRowsEventArgs : EventArgs { public string TableName { get; set; } }
    public class ModelLoadEventArgs : EventArgs { }
    public class SaveEventArgs : EventArgs { }
    public class SectionTreeEventArgs : EventArgs { public string Command { get; set; } }

    public class FileUploadEventArgs : EventArgs
    {
        public string SectionName { get; set; }
        public IUploadedFile UploadedFile { get; set; }
    }

    public class ValueListEventArgs : EventArgs
    {
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public DataRow Row { get; set; }
        public IValueDescriptionList List { get; set; }
    }

    public class FieldDataEventArgs : EventArgs
    {
        public string SectionName { get; set; }
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public DataRow Row { get; set; }
    }

    public class ValidateFieldEventArgs : FieldDataEventArgs { }

    public class OpenRowEventArgs : EventArgs
    {
        public string TableName { get; set; }
        public DataRow Row { get; set; }
    }

    public class RowMarkedEventArgs : EventArgs
    {
        public string TableName { get; set; }
        public DataRow Row { get; set; }
    }

    public interface IForm
    {
        DataSet Data { get; }
        ISectionCollection Sections { get; }
        string Client { get; }
        IFormDecorator Decorator { get; }
        ISection GetSection(string name);
        IField GetField(string sectionName, string fieldName);
        IValueDescriptionList GetList(string tableName, string fieldName);
        void SetList(string tableName, string fieldName, IValueDescriptionList list);
        void Clear();
        ISection AddTab(string name);
        void RemoveTab(string name);

        event EventHandler<AddRowEventArgs> OnAddingRow;
        event EventHandler<ActionEventArgs> OnCalledAction;
        event EventHandler<ClearEventArgs> OnCleared;
        event EventHandler<DeleteRowsEventArgs> OnDeletedRows;
        event EventHandler<FileUploadEventArgs> OnFileUploaded;
        event EventHandler<ValueListEventArgs> OnGetValueList;
        event EventHandler<ModelLoadEventArgs> OnModelLoad;
        event EventHandler<OpenRowEventArgs> OnOpeningRow;
        event EventHandler<SaveEventArgs> OnSaving;
        event EventHandler<RowMarkedEventArgs> OnRowMarked;
        event EventHandler<ValidateFieldEventArgs> OnValidatingField;
        event EventHandler<ValidateFieldEventArgs> OnValidatedField;
        event EventHandler<SectionTreeEventArgs> OnSectionTreeAction;
    }

    internal sealed class ValueDescription : IValueDescription
    {
        public object Value { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A value list whose values are kept as <typeparamref name="T"/>.</summary>
    public sealed class ValueDescriptionList<T> : IValueDescriptionList
    {
        private readonly List<IValueDescription> _items = new List<IValueDescription>();

        public void Add(object value, string description)
        {
            var typed = value is T ? value : Convert.ChangeType(value, typeof(T));
            _items.Add(new ValueDescription { Value = typed, Description = description });
        }

        public IEnumerator<IValueDescription> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class TreeNode
    {
        public string Text { get; set; }
        public string Command { get; set; }
    }

    public sealed class StandInField : IField
    {
        public StandInField(string name) { Name = name; ControlType = ControlType.Text; }
        public string Name { get; }
        public string Title { get; set; }
        public ControlType ControlType { get; set; }
        public string Command { get; set; }
        public bool IsHidden { get; set; }
        public bool IsReadOnly { get; set; }
        public bool HasValidation { get; set; }
        public bool IsNotSortable { get; set; }
    }

    public sealed class StandInSectionCollection : ISectionCollection
    {
        private readonly List<StandInSection> _sections = new List<StandInSection>();

        public ISection this[int index] => _sections[index];

        public ISection Create(string name, SectionType type)
        {
            var section = new StandInSection(name) { SectionType = type };
            _sections.Add(section);
            return section;
        }

        internal bool Remove(string name) => _sections.RemoveAll(s => s.SectionName == name) > 0;

        public IEnumerator<ISection> GetEnumerator() => _sections.Cast<ISection>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class StandInSection : ISection, ITree
    {
        private readonly List<StandInField> _fields = new List<StandInField>();

        public StandInSection(string name) { SectionName = name; }

        public string SectionName { get; }
        public SectionType SectionType { get; set; }
        public string TableName { get; set; }
        public string Title { get; set; }
        public int ContentSize { get; set; }
        public bool HideSystemButtons { get; set; }
        public bool CanSelectRow { get; set; }
        public bool CanMarkRows { get; set; }
        public bool OnRowMarked { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsOpen { get; private set; }
        public ISectionCollection Sections { get; } = new StandInSectionCollection();
        public IReadOnlyList<StandInField> Fields => _fields;
        public List<TreeNode> TreeNodes { get; } = new List<TreeNode>();

        public ISection AddSection(string name) => Sections.Create(name, SectionType.Simple);

        public IField AddField(string name)
        {
            var field = new StandInField(name);
            _fields.Add(field);
            return field;
        }

        public IField GetField(string name) => _fields.FirstOrDefault(f => f.Name == name);
        public ITree GetTree() => this;
        public void OpenDialog() => IsOpen = true;
        public void CloseDialog() => IsOpen = false;

        void ITree.Clear() => TreeNodes.Clear();
        void ITree.AddChild(string text, int image, object tag, string command) =>
            TreeNodes.Add(new TreeNode { Text = text, Command = command });
    }

    internal sealed class CellDecoration : ICellDecoration
    {
        private readonly StandInForm _form;
        private readonly string _key;

        public CellDecoration(StandInForm form, string key) { _form = form; _key = key; }

        public bool ReadOnly { get; set; }

        public void Apply()
        {
            if (ReadOnly) _form.ReadOnlyCells.Add(_key); else _form.ReadOnlyCells.Remove(_key);
        }
    }

    /// <summary>
    /// The form of an open screen: the data set built by the screen's use case, the sections of its
    /// screen definition and those the controller adds, and the events the user's actions raise.
    /// </summary>
    public sealed class StandInForm : IForm, IFormDecorator
    {
        private readonly Dictionary<string, IValueDescriptionList> _lists = new Dictionary<string, IValueDescriptionList>();
        private readonly StandInSectionCollection _sections = new StandInSectionCollection();

        public StandInForm(string client, DataSet data)
        {
            Client = client;
            Data = data ?? new DataSet();
        }

        public DataSet Data { get; }
        public ISectionCollection Sections => _sections;
        public string Client { get; }
        public IFormDecorator Decorator => this;
        public HashSet<string> ReadOnlyCells { get; } = new HashSet<string>();

        public event EventHandler<AddRowEventArgs> OnAddingRow;
        public event EventHandler<ActionEventArgs> OnCalledAction;
        public event EventHandler<ClearEventArgs> OnCleared;
        public event EventHandler<DeleteRowsEventArgs> OnDeletedRows;
        public event EventHandler<FileUploadEventArgs> OnFileUploaded;
        public event EventHandler<ValueListEventArgs> OnGetValueList;
        public event EventHandler<ModelLoadEventArgs> OnModelLoad;
        public event EventHandler<OpenRowEventArgs> OnOpeningRow;
        public event EventHandler<SaveEventArgs> OnSaving;
        public event EventHandler<RowMarkedEventArgs> OnRowMarked;
        public event EventHandler<ValidateFieldEventArgs> OnValidatingField;
        public event EventHandler<ValidateFieldEventArgs> OnValidatedField;
        public event EventHandler<SectionTreeEventArgs> OnSectionTreeAction;

        /// <summary>Every section of the form, nested ones included, depth first.</summary>
        public IEnumerable<ISection> AllSections() => Flatten(_sections);

        private static IEnumerable<ISection> Flatten(IEnumerable<ISection> sections) =>
            sections.SelectMany(s => new[] { s }.Concat(Flatten(s.Sections)));

        public ISection GetSection(string name) => AllSections().FirstOrDefault(s => s.SectionName == name);

        public IField GetField(string sectionName, string fieldName) => GetSection(sectionName)?.GetField(fieldName);

        public IValueDescriptionList GetList(string tableName, string fieldName) =>
            _lists.TryGetValue(tableName + "." + fieldName, out var list) ? list : new ValueDescriptionList<string>();

        public void SetList(string tableName, string fieldName, IValueDescriptionList list) =>
            _lists[tableName + "." + fieldName] = list;

        public ICellDecoration GetCellDecoration(DataSet data, string tableName, string columnName, int rowIndex) =>
            new CellDecoration(this, tableName + "." + columnName + "#" + rowIndex);

        /// <summary>Empties every table and lets the controller fill the form again.</summary>
        public void Clear()
        {
            foreach (DataTable table in Data.Tables) table.Clear();
            ReadOnlyCells.Clear();
            OnCleared?.Invoke(this, new ClearEventArgs());
        }

        public ISection AddTab(string name) => _sections.Create(name, SectionType.Tab);

        public void RemoveTab(string name) => _sections.Remove(name);

        public string SectionOfTable(string tableName) =>
            AllSections().FirstOrDefault(s => s.TableName == tableName)?.SectionName;

        // The user's actions, as the ERP raises them.
        public void LoadModel() => OnModelLoad?.Invoke(this, new ModelLoadEventArgs());
        public void CallAction(string action) => OnCalledAction?.Invoke(this, new ActionEventArgs { Action = action });
        public void Save() => OnSaving?.Invoke(this, new SaveEventArgs());
        public void AddRow(string tableName) => OnAddingRow?.Invoke(this, new AddRowEventArgs { TableName = tableName });
        public void ClickTree(string command) => OnSectionTreeAction?.Invoke(this, new SectionTreeEventArgs { Command = command });

        public void DeleteRow(string tableName, int row)
        {
            Data.Tables[tableName].Rows[row].Delete();
            OnDeletedRows?.Invoke(this, new DeleteRowsEventArgs { TableName = tableName });
        }

        public void UploadFile(string sectionName, string fileName, byte[] content) =>
            OnFileUploaded?.Invoke(this, new FileUploadEventArgs
            {
                SectionName = sectionName,
                UploadedFile = fileName == null ? null : new UploadedFile(fileName, content)
            });

        /// <summary>Asks the controller for a field's value list, as a drop-down does when opened.</summary>
        public IValueDescriptionList RequestList(string tableName, string fieldName, int row)
        {
            var table = Data.Tables[tableName];
            var e = new ValueListEventArgs
            {
                TableName = tableName,
                FieldName = fieldName,
                Row = table != null && row < table.Rows.Count ? table.Rows[row] : null
            };
            OnGetValueList?.Invoke(this, e);
            if (e.List != null) SetList(tableName, fieldName, e.List);
            return e.List ?? GetList(tableName, fieldName);
        }

        public void OpenRow(string tableName, int row) =>
            OnOpeningRow?.Invoke(this, new OpenRowEventArgs { TableName = tableName, Row = Data.Tables[tableName].Rows[row] });

        /// <summary>Types a value into a cell: the field is validated, then reported as validated.</summary>
        public void SetValue(string tableName, string fieldName, int row, object value)
        {
            var dataRow = Data.Tables[tableName].Rows[row];
            var column = Data.Tables[tableName].Columns[fieldName];
            dataRow[fieldName] = value == null ? DBNull.Value : Convert.ChangeType(value, column.DataType);
            var e = new ValidateFieldEventArgs
            {
                SectionName = SectionOfTable(tableName),
                TableName = tableName,
                FieldName = fieldName,
                Row = dataRow
            };
            OnValidatingField?.Invoke(this, e);
            OnValidatedField?.Invoke(this, e);
        }

        /// <summary>Ticks or unticks a grid row's mark column.</summary>
        public void MarkRow(string tableName, int row, bool marked)
        {
            var dataRow = Data.Tables[tableName].Rows[row];
            dataRow["_mark_row_column"] = marked;
            OnRowMarked?.Invoke(this, new RowMarkedEventArgs { TableName = tableName, Row = dataRow });
        }

        private sealed class UploadedFile : IUploadedFile
        {
            public UploadedFile(string fileName, byte[] content) { FileName = fileName; InputStream = new MemoryStream(content ?? new byte[0]); }
            public string FileName { get; }
            public Stream InputStream { get; }
        }
    }
}

namespace Agresso.Interface.TopGenExtension.UseCase
{
    public class CreateStructureEventArgs : EventArgs
    {
        public DataSet Data { get; set; }
    }

    public interface IUseCaseEvents
    {
        event EventHandler<CreateStructureEventArgs> OnCreateStructure;
    }

    public interface IProjectUseCase
    {
        void Initialize(IUseCaseEvents events);
    }

    /// <summary>The events a use case subscribes to; the ERP raises them when a screen opens.</summary>
    public sealed class UseCaseEvents : IUseCaseEvents
    {
        public event EventHandler<CreateStructureEventArgs> OnCreateStructure;

        public DataSet CreateStructure()
        {
            var e = new CreateStructureEventArgs();
            OnCreateStructure?.Invoke(this, e);
            return e.Data;
        }
    }
}

namespace Agresso.Interface.CommonExtension.Data
{
    /// <summary>Base of the plug-in's table definitions; each builds its table in a static method.</summary>
    public abstract class TableDefinition
    {
    }

    public class DataSetBuilder
    {
        /// <summary>
        /// A data set holding the (empty) structure of the definition's table, built by the static
        /// method of the definition that returns a <see cref="DataTable"/>.
        /// </summary>
        public DataSet CreateDataSetStructure(TableDefinition definition)
        {
            var builder = definition.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .First(m => m.ReturnType == typeof(DataTable));
            var table = (DataTable)builder.Invoke(null, builder.GetParameters().Select(p => (object)null).ToArray());
            var data = new DataSet();
            data.Tables.Add(table.Clone());
            return data;
        }
    }
}

namespace ACT.Common.Data
{
    using Agresso.Interface.TopGenExtension;

    public static class ValueDescriptionListFactory
    {
        public static IValueDescriptionList Create<T>() => new ValueDescriptionList<T>();
    }
}

namespace Agresso.Interface.TopGenExtension
{
    using Agresso.Interface.TopGenExtension.UseCase;

    /// <summary>
    /// Opens a TopGen screen as the ERP does: the use case builds the data set, the form gets the
    /// sections of the screen's definition, the controller is initialised, the model is loaded and
    /// the form is cleared (which fills it).
    /// </summary>
    public static class TopGenScreen
    {
        /// <summary>
        /// The screen definitions of the plug-in's screens (ERP-side data): per section its path
        /// (dialog/section), type, table and fields.
        /// </summary>
        public static readonly Dictionary<string, string[]> Definitions = new Dictionary<string, string[]>
        {
            ["TMFL01"] = new[]
            {
                "Header:InputGroup:dtlHeader:date_format,calvaren_operation,work_book_password,test_mode,validate_amount,continue_on_error,stop_when_trans_warning,detailed_log,skip_acc_rule_val,skip_attr_val,allow_ent_csv,max_hlptab_items",
                "BatchSize:Grid:dtlBatchSize:name,batch_size,lock_batch_size",
                "License:InputGroup:dtlLicense:version,lanlerio_web,support,documentation"
            },
            ["TMFL02"] = new[]
            {
                "HeaderSection:InputGroup:header_table:masterfile,attribute",
                "FilterSection:Grid:filter_table:masterfile,field,operator,value",
                "OptionsSection:InputGroup:options_table:protected_workbook,accepted_values",
                "UploadTemplateDialog:Dialog::",
                "UploadTemplateDialog/TemplateUploadSection:InputGroup:template_table:template_upload"
            },
            ["TMFL03"] = new[]
            {
                "Header:InputGroup:dtlHeader:variant,fileUpload"
            }
        };

        public static StandInForm Open(string screenId, IProjectUseCase useCase, IProjectTopGen controller, string client)
        {
            var events = new UseCaseEvents();
            useCase?.Initialize(events);
            var form = new StandInForm(client, events.CreateStructure());

            foreach (var definition in Definitions[screenId])
            {
                var parts = definition.Split(':');
                var path = parts[0].Split('/');
                var type = (SectionType)Enum.Parse(typeof(SectionType), parts[1]);
                var section = path.Length == 1
                    ? form.Sections.Create(path[0], type)
                    : form.GetSection(path[0]).Sections.Create(path[1], type);
                section.TableName = parts[2].Length == 0 ? null : parts[2];
                foreach (var field in parts[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    section.AddField(field);
            }

            controller.Initialize(form);
            form.LoadModel();
            form.Clear();
            return form;
        }
    }
}
