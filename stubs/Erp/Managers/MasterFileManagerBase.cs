// Stand-in for the ERP's server manager framework (see README): the manager of a master file, whose
// rows are the values of one attribute (key column: the dimension value), and the use cases that pass
// the plug-in's calls to a manager. Written from the plug-in's custom managers and use cases.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Data;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Types
{
    /// <summary>A value of an attribute in a client.</summary>
    public class TDimValue
    {
        public TDimValue(string client, string attributeId, string dimValue) { Client = client; AttributeId = attributeId; DimValue = dimValue; }
        public string Client { get; }
        public string AttributeId { get; }
        public string DimValue { get; }
        public override string ToString() => DimValue;
    }
}

namespace Agresso.Interface.CoreServices
{
    public class AttributeValueInfo
    {
        public TDimValue DimValue { get; set; }
        public string Description { get; set; }
    }
}

namespace Agresso.Server.Foundation
{
    public abstract class MasterFileManagerBase : ManagerBase
    {
        public virtual string AttributeId => null;
        public virtual bool HasAddress => false;
        public virtual bool HasFlexiFields => false;
        public virtual bool HasRelation => false;
        public virtual bool UniqueMasterFile => false;

        private string Table => ManagedEntity.TableName;

        protected virtual string GetDimValueColName() => EntityMeta.Of(ManagedEntity.EntityType).Keys.Last();
        public virtual string GetDimValueColName(string prefix) => prefix + GetDimValueColName();
        public virtual string GetClientColName(string prefix) => prefix + "client";

        /// <summary>The stored rows of the client whose key columns hold the given values.</summary>
        private DataCarrier Read(string client, IDictionary<string, object> keys)
        {
            var sql = new Sql("SELECT * FROM " + Table + " WHERE client = @client");
            sql["client"] = client;
            int n = 0;
            foreach (var key in keys)
            {
                sql.Append(" AND " + key.Key + " = @k" + n);
                sql["k" + n++] = key.Value;
            }
            var dc = GetEmpty(client, new DataCarrier());
            EntityStore.LoadTable(dc, Table, sql, ManagedEntity.EntityType);
            return dc;
        }

        private IDictionary<string, object> DimValueKey(object value)
        {
            var keys = new Dictionary<string, object> { [GetDimValueColName()] = value };
            if (AttributeId != null && EntityMeta.Of(ManagedEntity.EntityType).ColumnTypes.ContainsKey("attribute_id")) keys["attribute_id"] = AttributeId;
            return keys;
        }

        public virtual DataCarrier Get(ClientContext client, string o) => Read(client.Client, DimValueKey(o));
        public virtual DataCarrier Get(TDimValue dimValue) => Read(dimValue.Client, DimValueKey(dimValue.DimValue));
        protected virtual bool Exists(ClientContext client, string keyColVal) => Get(client, keyColVal).Count(Table) > 0;
        public virtual bool Exists(TDimValue dimValue) => Get(dimValue).Count(Table) > 0;
        protected virtual bool ExistsByMultipleKeys(ClientContext client, IDictionary<string, object> keyColsAndVals) => Read(client.Client, keyColsAndVals).Count(Table) > 0;
        protected virtual bool IsNewValue(ClientContext client, TDimValue dimValue) => !Exists(dimValue);

        protected virtual bool OnIsLegal(ClientContext client, ref object keyColumnValue, ref string errorMessage)
        {
            if (Exists(client, Convert.ToString(keyColumnValue))) return true;
            errorMessage = "Value " + keyColumnValue + " does not exist.";
            return false;
        }

        public virtual string GetDescription(ClientContext client, object primaryColValue)
        {
            var row = Get(client, Convert.ToString(primaryColValue)).Get(Table);
            return row != null && row.Columns.Contains("description") ? row.GetString("description") : string.Empty;
        }

        protected virtual AttributeValueInfo GetAttributeValueInfo(TDimValue dimValue, IEntityRow entity, IEntityDefinition entityDef) =>
            new AttributeValueInfo { DimValue = dimValue, Description = GetDescription(dimValue.Client, dimValue.DimValue) };

        protected virtual int GetGLPeriodFrom(IRow row) => row.Columns.Contains("period_from") ? row.GetInt("period_from") : 0;
        protected virtual int GetGLPeriodTo(IRow row) => row.Columns.Contains("period_to") ? row.GetInt("period_to") : 0;

        public virtual bool ValidateDimValue(string field, IRow row, ref ValidationLevel level) => true;

        /// <summary>The stand-in's list services are the data lists; a master file has none of its own.</summary>
        protected virtual IListService OnCreateListService() => null;

        /// <summary>Field checks are the validators of ValidateDispatch; there is no separate validator.</summary>
        protected virtual IFieldValidator OnCreateValidator() => null;

        protected virtual DataCarrier OnGetFieldValues(ClientContext client) => OnGetFieldValues(client, 0);
        protected virtual DataCarrier OnGetFieldValues(ClientContext client, int maxRows) => OnGetFieldValues(client, maxRows, null);
        protected virtual DataCarrier OnGetFieldValues(ClientContext client, int maxRows, string extraSelectQuery) => OnGetFieldValues(client, maxRows, extraSelectQuery, null);
        protected virtual DataCarrier OnGetFieldValues(ClientContext client, int maxRows, string extraSelectQuery, string extraWhereQuery) => OnGetFieldValues(client, maxRows, extraSelectQuery, extraWhereQuery, false);

        /// <summary>The client's values of the master file.</summary>
        protected virtual DataCarrier OnGetFieldValues(ClientContext client, int maxRows, string extraSelectQuery, string extraWhereQuery, bool overrideDefaultWhere)
        {
            var dc = Read(client.Client, AttributeId != null && EntityMeta.Of(ManagedEntity.EntityType).ColumnTypes.ContainsKey("attribute_id")
                ? new Dictionary<string, object> { ["attribute_id"] = AttributeId } : new Dictionary<string, object>());
            if (maxRows > 0)
                foreach (var row in dc.GetRows(Table).Skip(maxRows)) ((RowBase)row).Row.Table.Rows.Remove(((RowBase)row).Row);
            return dc;
        }

        /// <summary>Passes a new key value on to a row that holds the old one (the autonumber callback).</summary>
        protected void UpdateKeyValue(IRow row, DataCarrier dc, string oldValue, string newValue)
        {
            foreach (var column in new[] { GetDimValueColName(), "dim_value" }.Distinct())
                if (row.Columns.Contains(column) && row.GetString(column) == oldValue)
                    row.SetString(column, newValue);
        }
    }

    /// <summary>A use case over the manager it is given.</summary>
    public abstract class UseCase<TManager> : Agresso.ObjectModel.ManagedUseCase where TManager : ManagerBase
    {
        public TManager Manager { get; protected set; }
        protected override ManagerBase MyManager => Manager;
    }
}

namespace Agresso.ObjectModel
{
    using Agresso.Server.Foundation;

    /// <summary>A use case: passes the plug-in's calls to its manager, in the session's client.</summary>
    public abstract class ManagedUseCase : IUseCase
    {
        protected abstract ManagerBase MyManager { get; }

        private static ClientContext SessionClient => new ClientContext(Agresso.Foundation.AppContext.Session.Client);

        public DataCarrier GetEmpty(ClientContext client) => MyManager.GetEmpty(client, new DataCarrier());
        public DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier) => MyManager.Select(client, query, dataCarrier);
        public bool Save(DataCarrier dataCarrier) => MyManager.Save(SessionClient, dataCarrier);
        public bool Save(ClientContext client, DataCarrier dataCarrier) => MyManager.Save(client, dataCarrier);
        public IRow AddRow(ClientContext client, DataCarrier dataCarrier, string table, IRow parent = null) => MyManager.AddRow(client, dataCarrier, table, parent);
        public bool ValidateField(IRow row, string propertyName) => ValidateField(SessionClient, row, propertyName);

        public bool ValidateField(ClientContext client, IRow row, string propertyName) =>
            MyManager.ValidateField(client, row, EntityMeta.OfTable(((RowBase)row).InternalTableName)?.ColumnOf(propertyName) ?? propertyName);

        public void SetDefaultValues(IRow row, bool newRow) => MyManager.SetDefaultValues(SessionClient, row);
    }
}
