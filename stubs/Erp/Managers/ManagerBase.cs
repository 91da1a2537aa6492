// Stand-in for the ERP's server manager framework (see README): a manager holds the rules of one
// entity (its validators and defaulters, kept per table%column, and its save steps) and a use case
// passes the plug-in's calls to its manager. Written from the plug-in's custom managers, which
// override these members; the work is done on the entity stand-in (DataCarrier, EntityStore).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Data;
using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Foundation
{
    /// <summary>The entity a manager manages: its class and its table.</summary>
    public interface IEntityDefinition
    {
        Type EntityType { get; }
        string TableName { get; }
    }

    public interface IRelationDefinition { }

    public interface IEntityRow { }
}

namespace Agresso.Driver.Database
{
    public interface IEntityPersister { }
}

namespace Agresso.Meta
{
    /// <summary>Column = value conditions, all of which a row must meet.</summary>
    public class AndQuery : Dictionary<string, object> { }
}

namespace Agresso.Types
{
    /// <summary>Default values of a table's columns by column name.</summary>
    public class DefaultCollection : Dictionary<string, object> { }
}

namespace Agresso.Data
{
    public class TableField
    {
        public string TableName { get; set; }
        public string FieldName { get; set; }
    }

    public class RowPosition { }
}

namespace Agresso.Server.Foundation
{
    public enum ValidationLevel { None, Warning, Error }

    public delegate bool ValidateField(ClientContext client, string field, IRow row);

    public delegate void DefaultingHandler(ClientContext client, string validatedField, IRow row);

    public interface IAutoIncrementStrategy { }

    public interface ILinkedEntityDefinitionCollection { }

    public interface IFieldValidator { }

    public class EntityDescriptionFiller
    {
        public EntityDescriptionFiller(IEntityDefinition definition) { Definition = definition; }
        public IEntityDefinition Definition { get; }
    }

    public static class EntityDefinitionFactory
    {
        public static IEntityDefinition Get<T>() where T : EntityBase => new EntityDefinition(typeof(T));
    }

    public interface IValidateDispatch
    {
        void Add(string table, string column, ValidateField validator);
        bool Validate(ClientContext client, string table, string column, IRow row);
    }

    /// <summary>The field validators of a manager, run in the order they were added.</summary>
    public class ValidateDispatch : IValidateDispatch
    {
        private Dictionary<string, ValidateField[]> _validationMap = new Dictionary<string, ValidateField[]>();

        public void Add(string table, string column, ValidateField validator)
        {
            var key = table + "%" + column;
            _validationMap[key] = _validationMap.TryGetValue(key, out var validators) ? validators.Concat(new[] { validator }).ToArray() : new[] { validator };
        }

        public bool Validate(ClientContext client, string table, string column, IRow row)
        {
            bool valid = true;
            if (_validationMap.TryGetValue(table + "%" + column, out var validators))
                foreach (var validator in validators)
                    valid &= validator(client, column, row);
            return valid;
        }
    }

    public interface IDefaultingHandlerDispatch
    {
        void Add(string table, string column, DefaultingHandler handler);
    }

    /// <summary>The defaulters of a manager: run on a row after one of its fields is validated.</summary>
    public class DefaultingHandlerDispatch : IDefaultingHandlerDispatch
    {
        private Dictionary<string, List<DefaultingHandler>> DelegateLists = new Dictionary<string, List<DefaultingHandler>>();

        public void Add(string table, string column, DefaultingHandler handler)
        {
            var key = table + "%" + column;
            if (!DelegateLists.TryGetValue(key, out var handlers)) DelegateLists[key] = handlers = new List<DefaultingHandler>();
            handlers.Add(handler);
        }

        public void Run(ClientContext client, string table, string column, IRow row)
        {
            if (DelegateLists.TryGetValue(table + "%" + column, out var handlers))
                foreach (var handler in handlers.ToList())
                    handler(client, column, row);
        }
    }

    /// <summary>
    /// The rules and save steps of one entity. A save validates the carrier's new and changed rows,
    /// runs BeforeSave and PreSave, writes the carrier, then runs PostSave and AfterSave.
    /// </summary>
    public abstract class ManagerBase : MarshalByRefObject
    {
        private IValidateDispatch _validateDispatch;
        private DefaultingHandlerDispatch _defaultValueDispatch;

        protected virtual bool AutoInc => false;
        protected virtual IAutoIncrementStrategy AutoIncrementStrategy => null;
        public virtual IEntityDefinition ManagedEntity => null;
        protected virtual bool UseOptimisticConcurrency => false;

        /// <summary>The validators, registered by RegisterValidation on first use.</summary>
        public virtual IValidateDispatch ValidateDispatch
        {
            get
            {
                if (_validateDispatch == null)
                {
                    _validateDispatch = new ValidateDispatch();
                    RegisterValidation(_validateDispatch);
                }
                return _validateDispatch;
            }
        }

        /// <summary>The defaulters, registered by RegisterDefaultingHandler on first use.</summary>
        protected DefaultingHandlerDispatch DefaultValueDispatch
        {
            get
            {
                if (_defaultValueDispatch == null)
                {
                    _defaultValueDispatch = new DefaultingHandlerDispatch();
                    RegisterDefaultingHandler(_defaultValueDispatch);
                }
                return _defaultValueDispatch;
            }
        }

        /// <summary>Registers the managed entity's mandatory columns, each with the Mandatory validator.</summary>
        public virtual void RegisterValidation(IValidateDispatch valDisp)
        {
            if (ManagedEntity == null) return;
            foreach (var column in EntityMeta.Of(ManagedEntity.EntityType).Mandatory)
                valDisp.Add(ManagedEntity.TableName, column, Mandatory);
        }

        private static bool Mandatory(ClientContext client, string field, IRow row)
        {
            if (!string.IsNullOrEmpty(row.GetString(field))) return true;
            row.SetColumnError(field, "Field " + field + " is mandatory.");
            return false;
        }
        protected virtual void RegisterDefaultingHandler(IDefaultingHandlerDispatch defaultDispatch) { }

        // What the use case calls.
        public bool Save(ClientContext client, DataCarrier dc) => OnSave(client, dc);

        public DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dc) =>
            OnSelect(client, dc ?? GetEmpty(client, new DataCarrier()), query, null);

        public IRow AddRow(ClientContext client, DataCarrier dc, string table, IRow parent)
        {
            var row = OnAddRow(client, dc, table, parent);
            OnAfterAddedRow(dc, row, parent);
            return row;
        }

        public bool ValidateField(ClientContext client, IRow row, string field) => OnValidateField(client, row, field);

        public void SetDefaultValues(ClientContext client, IRow row)
        {
            var table = ((RowBase)row).InternalTableName;
            foreach (var column in row.Columns)
            {
                var value = GetDefault(client, table, column, ManagedEntity);
                if (value != null) row[column] = value;
            }
        }

        // Structure and selection.
        public virtual DataCarrier GetEmpty(ClientContext client, DataCarrier dc) => OnGetEmpty(client, dc ?? new DataCarrier());
        protected virtual DataCarrier OnGetEmpty(ClientContext client, DataCarrier dc) => CreateStructure(dc, ManagedEntity);

        public virtual DataCarrier CreateStructure(DataCarrier dc, IEntityDefinition definition)
        {
            if (definition != null) dc.CreateTable(definition.EntityType);
            return dc;
        }

        public virtual DataCarrier GetNew(ClientContext client, DataCarrier dc) => OnGetNew(client, GetEmpty(client, dc));

        protected virtual DataCarrier OnGetNew(ClientContext client, DataCarrier dc)
        {
            AddRow(client, dc, ManagedEntity.TableName, null);
            return dc;
        }

        public virtual DataCarrier GetListBoxes(ClientContext client) => new DataCarrier();

        protected virtual DataCarrier OnSelect(ClientContext client, DataCarrier dc, EntityQuery query, string[] selectTables)
        {
            PrepareSelectQuery(client, query, ManagedEntity);
            EntityStore.Load(dc, query);
            FilterSelect(client, dc);
            return dc;
        }

        protected virtual void PrepareSelectQuery(ClientContext client, EntityQuery query, IEntityDefinition definition) { }
        protected virtual void PrepareSelectWhere(ClientContext client, EntityQuery query, IEntityDefinition definition, string tablePrefix, ref string where) { }
        protected virtual void ExtraSelects(ClientContext client, DataCarrier dc, string where, ISql sql, string[] selectTables) { }
        public virtual void FilterSelect(ClientContext client, DataCarrier dc) { }
        protected virtual void FilterWithDataControl(ClientContext client, DataCarrier dc, IEntityDefinition def) { }

        protected virtual void SelectChildren(ClientContext client, DataCarrier dc, string headerWhere, ISql headerQuery, string headerTables, string prefix,
            IEntityDefinition headDef, IEntityDefinition childDef, IRelationDefinition relation, string[] selectTables, EntityQuery entityQuery) { }

        protected virtual bool UseSelectDistinctForChildQuery(IEntityDefinition childDef) => false;
        protected virtual string GetParentJoin(IRelationDefinition relation, string parentprefix, string childprefix) => string.Empty;
        protected virtual void AddLinkedEntities(ILinkedEntityDefinitionCollection linkedEntities) { }
        protected virtual void AcceptManagedData(IEntityDefinition root, DataCarrier dc) => dc.AcceptChanges();

        // New rows and their defaults.
        protected virtual IRow OnAddRow(ClientContext client, DataCarrier dc, string tableName, IRow parentRow)
        {
            var row = dc.AddRow(tableName, parentRow);
            foreach (var column in row.Columns)
            {
                var value = column == "client" ? client?.Client : GetDefault(client, tableName, column, ManagedEntity);
                if (value != null) row[column] = value;
            }
            return row;
        }

        protected virtual void OnAfterAddedRow(DataCarrier dc, IRow newRow, IRow parentRow) { }

        public virtual object GetDefault(ClientContext client, string tableName, string columnName, IEntityDefinition definition) =>
            OnGetDefaultOverride(client, tableName, columnName)
            ?? (OnGetDefaultValueColl(client, tableName, definition).TryGetValue(columnName, out var value) ? value : null);

        protected virtual object OnGetDefaultOverride(ClientContext client, string tableName, string columnName) => null;
        protected virtual DefaultCollection OnGetDefaultValueColl(ClientContext client, string tableName, IEntityDefinition definition) => new DefaultCollection();

        protected virtual void OnDefaultFromField(ClientContext client, IRow row, string validatedField) =>
            DefaultValueDispatch.Run(client, ((RowBase)row).InternalTableName, validatedField, row);

        public virtual string GetAttributeIdForField(ClientContext client, IRow row, string field, string attId) => attId;
        public virtual string TranslateClient(string client) => client;
        protected virtual void OnFillDescriptions(string client, DataCarrier dc) { }
        protected virtual EntityDescriptionFiller CreateDescriptionFiller(IEntityDefinition definition) => new EntityDescriptionFiller(definition);
        protected virtual DataList OnGetList(ClientContext client, TableField field, RowPosition data, BatchOffset offset) => new DataList();
        protected virtual void OnDeleteRows(ClientContext client, DataCarrier dc, string tableName, IRow[] rowsToBeDeleted)
        {
            foreach (var row in rowsToBeDeleted) ((RowBase)row).Remove();
        }

        // Validation: the validators of table%column; a field that passes runs its defaulters.
        protected virtual bool OnValidateField(ClientContext client, IRow row, string fieldName)
        {
            var level = ValidationLevel.None;
            if (!OnValidateField(client, ManagedEntity, fieldName, row, ref level)) return false;
            OnDefaultFromField(client, row, fieldName);
            return true;
        }

        protected virtual bool OnValidateField(ClientContext client, IEntityDefinition def, string field, IRow row, ref ValidationLevel level)
        {
            if (ValidateDispatch.Validate(client, ((RowBase)row).InternalTableName, field, row)) return true;
            level = ValidationLevel.Error;
            return false;
        }

        public virtual bool ValidateRow(ClientContext client, IRow row) => OnValidate(client, row, ManagedEntity, null);

        protected virtual bool OnValidate(ClientContext client, IRow row, IEntityDefinition definition, string lastColumn)
        {
            bool valid = true;
            foreach (var column in row.Columns)
            {
                var level = ValidationLevel.None;
                valid &= OnValidateField(client, definition, column, row, ref level);
                if (column == lastColumn) break;
            }
            return valid;
        }

        protected virtual bool OnValidate(ClientContext client, DataCarrier dc)
        {
            bool valid = true;
            foreach (DataTable table in dc.Set.Tables)
                foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
                    if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                        valid &= ValidateRow(client, new RowBase(row));
            return valid;
        }

        // Saving.
        protected virtual bool OnSave(ClientContext client, DataCarrier dc)
        {
            if (!OnValidate(client, dc) || !BeforeSave(client, dc) || !PreSave(client, dc)) return false;
            EntityStore.Save(dc);
            var saved = PostSave(client, dc);
            AcceptManagedData(ManagedEntity, dc);
            AfterSave(client, dc);
            return saved;
        }

        protected virtual bool BeforeSave(ClientContext client, DataCarrier dc) => true;
        protected virtual bool PreSave(ClientContext client, DataCarrier dc) => true;
        protected virtual bool PostSave(ClientContext client, DataCarrier dc) => true;
        protected virtual void AfterSave(ClientContext client, DataCarrier dc) { }

        // Saving one row (and its children).
        protected virtual bool CommitRowChanges(ClientContext client, EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            if (!PreSaveRow(client, entity, entityDef) || !SaveRow(entity, entityDef, doChildren)) return false;
            PostSaveRow(client, entity, entityDef);
            return true;
        }

        protected virtual bool PreSaveRow(ClientContext client, EntityBase entity, IEntityDefinition entityDef) => true;
        protected virtual void PostSaveRow(ClientContext client, EntityBase entity, IEntityDefinition entityDef) { }

        protected virtual bool SaveRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            switch (entity.RowState)
            {
                case RowStateType.New: return CreateRow(entity, entityDef, doChildren);
                case RowStateType.Modified: return UpdateRow(entity, entityDef, doChildren);
                case RowStateType.Deleted: return DeleteRow(entity, entityDef, doChildren);
                default: return !doChildren || SaveChildRows(entity, entityDef);
            }
        }

        protected virtual bool CreateRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            EntityStore.SaveRow(entity.Row);
            return !doChildren || SaveChildRows(entity, entityDef);
        }

        protected virtual bool UpdateRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren) => CreateRow(entity, entityDef, doChildren);

        protected virtual bool DeleteRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            if (doChildren && !DeleteChildRows(entity, entityDef)) return false;
            EntityStore.SaveRow(entity.Row);
            return true;
        }

        protected virtual bool SaveChildRows(EntityBase entity, IEntityDefinition entityDef)
        {
            foreach (var child in entity.GetDataCarrier().ChildRows(entity)) EntityStore.SaveRow(child.Row);
            return true;
        }

        protected virtual bool DeleteChildRows(EntityBase entity, IEntityDefinition entityDef)
        {
            foreach (var child in entity.GetDataCarrier().ChildRows(entity).ToList())
            {
                child.Remove();
                EntityStore.SaveRow(child.Row);
            }
            return true;
        }

        /// <summary>The stand-in writes rows through EntityStore; there is no separate persister.</summary>
        protected virtual IEntityPersister CreateEntityPersister(IEntityDefinition definition) => null;

        /// <summary>The next value of a counter column: one above the highest stored among the rows the filter selects.</summary>
        protected virtual long GetNextAutoInc(string tableName, string autoIncFieldName, IRow headerRow, AndQuery filter)
        {
            var sql = new Sql("SELECT COALESCE(MAX(" + autoIncFieldName + "), 0) FROM " + tableName + " WHERE 1 = 1");
            int n = 0;
            foreach (var condition in filter ?? new AndQuery())
            {
                sql.Append(" AND " + condition.Key + " = @f" + n);
                sql["f" + n++] = condition.Value;
            }
            long max = 0;
            DatabaseContext.Current.ReadValue(sql, ref max);
            return max + 1;
        }

        protected virtual long GetNextGlobalAutoInc(string tableName, string autoIncFieldName, IRow currentRow, AndQuery filter) =>
            GetNextAutoInc(tableName, autoIncFieldName, currentRow, filter);
    }

    /// <summary>A manager of one entity class.</summary>
    public abstract class EntityManagerBase<T> : ManagerBase where T : EntityBase
    {
        public override IEntityDefinition ManagedEntity => EntityDefinitionFactory.Get<T>();
    }
}
