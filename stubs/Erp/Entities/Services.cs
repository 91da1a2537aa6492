// Stand-in for the ERP SDK's helper services the save services call (see README): entity
// definitions, autonumber series, flexi-field tables and the document archive, working on the ERP
// database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Meta
{
    /// <summary>What the services need to know of an entity class: its table.</summary>
    public class EntityDefinition : Agresso.Foundation.IEntityDefinition
    {
        public Type EntityType { get; }
        public string TableName { get; }
        internal EntityDefinition(Type entityType)
        {
            EntityType = entityType;
            TableName = EntityMeta.Of(entityType).TableName;
        }
    }

    public class EntityDefinitionAssembler
    {
        public EntityDefinition Create(Type entityType) => new EntityDefinition(entityType);
    }
}

namespace Agresso.Foundation
{
    internal static class ErpTables
    {
        internal static bool Exists(string table)
        {
            var t = new DataTable();
            var sql = new Sql("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @name");
            sql["name"] = table;
            DatabaseContext.Current.Read(sql, t);
            return t.Rows.Count > 0;
        }

        internal static DataTable Read(string text, params object[] nameValues)
        {
            var sql = new Sql(text);
            for (int i = 0; i + 1 < nameValues.Length; i += 2) sql[(string)nameValues[i]] = nameValues[i + 1];
            var t = new DataTable();
            DatabaseContext.Current.Read(sql, t);
            return t;
        }
    }
}

namespace Agresso.Interface.Fundamentals.Attributes
{
    /// <summary>Autonumber series of an attribute (aagidheader / aagiddetail).</summary>
    public interface IAutoNumberGenerator
    {
        void Init(string field, string table, string menuId);
        bool HasAutonumberSerie(TAttId attributeId);
        bool ManualAllowed(TAttId attributeId);
        void GetListServiceAndSetFirstItemAsDefaultSerie(TAttId attributeId, DataCarrier dataCarrier);
        string GetNewId(TAttId attributeId, IdHeaderEntity header, DataCarrier values);
        void CreateStructure(DataCarrier dataCarrier);
        void UpdateIdOnAllRows(TAttId attributeId, DataCarrier dataCarrier, Action<IRow, DataCarrier, string, string> updateKeyValue);
    }

    /// <summary>The number series each client holds while it numbers new values.</summary>
    public static class SeriesLockHelper
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> Held = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        public static void LockSeries(string noSeriesId, string attributeId, string client) => Held[client] = attributeId + "/" + noSeriesId;

        public static void UnlockSeries(string client) => Held.TryRemove(client, out _);
    }

    internal sealed class AutoNumberGenerator : IAutoNumberGenerator
    {
        private string _field;
        private string _table;

        public void Init(string field, string table, string menuId)
        {
            _field = field;
            _table = table;
        }

        public void CreateStructure(DataCarrier dataCarrier) => dataCarrier.CreateTable<IdHeaderEntity>();

        /// <summary>
        /// Keeps the id each numbered row was entered with (its "newId" column) as "originalId" and
        /// passes the change of the row's key on through updateKeyValue.
        /// </summary>
        public void UpdateIdOnAllRows(TAttId attributeId, DataCarrier dataCarrier, Action<IRow, DataCarrier, string, string> updateKeyValue)
        {
            var table = dataCarrier.GetTable(_table);
            if (table == null || !table.ContainsColumn("newId")) return;
            table.AddColumn("originalId", typeof(string));
            foreach (var row in table.GetRows())
            {
                row.SetString("originalId", row.GetString("newId"));
                updateKeyValue(row, dataCarrier, row.GetString("newId"), row.GetString(_field));
            }
        }

        private static DataTable Series(TAttId att) => ErpTables.Exists("aagidheader")
            ? ErpTables.Read("SELECT * FROM aagidheader WHERE client = @client AND attribute_id = @attribute_id ORDER BY no_series_id",
                "client", att.Client, "attribute_id", att.AttributeId)
            : new DataTable();

        public bool HasAutonumberSerie(TAttId attributeId) => Series(attributeId).Rows.Count > 0;

        public bool ManualAllowed(TAttId attributeId)
        {
            var series = Series(attributeId);
            return series.Rows.Count == 0 || Convert.ToInt32(series.Rows[0]["manual_flag"]) != 0;
        }

        public void GetListServiceAndSetFirstItemAsDefaultSerie(TAttId attributeId, DataCarrier dataCarrier)
        {
            var series = Series(attributeId);
            if (series.Rows.Count == 0) return;
            var header = dataCarrier.Get<IdHeaderEntity>() ?? dataCarrier.Create<IdHeaderEntity>();
            header.NoSeriesId = Convert.ToString(series.Rows[0]["no_series_id"]);
        }

        /// <summary>Takes the next number of the series and moves the counter on.</summary>
        public string GetNewId(TAttId attributeId, IdHeaderEntity header, DataCarrier values)
        {
            var detail = ErpTables.Read("SELECT line_no, next_no FROM aagiddetail WHERE client = @client AND attribute_id = @attribute_id AND no_series_id = @no_series_id ORDER BY line_no",
                "client", attributeId.Client, "attribute_id", attributeId.AttributeId, "no_series_id", header?.NoSeriesId);
            if (detail.Rows.Count == 0) throw new InvalidOperationException("No autonumber series for " + attributeId.AttributeId);
            var next = Convert.ToInt64(detail.Rows[0]["next_no"]);
            var sql = new Sql("UPDATE aagiddetail SET next_no = @next_no WHERE client = @client AND attribute_id = @attribute_id AND no_series_id = @no_series_id AND line_no = @line_no");
            sql["next_no"] = next + 1;
            sql["client"] = attributeId.Client;
            sql["attribute_id"] = attributeId.AttributeId;
            sql["no_series_id"] = header?.NoSeriesId;
            sql["line_no"] = detail.Rows[0]["line_no"];
            DatabaseContext.Current.Execute(sql);
            return next.ToString();
        }
    }
}

namespace Agresso.Interface.Fundamentals.FlexiFields
{
    /// <summary>Flexi-field groups of an attribute; each group's values live in their own table.</summary>
    public interface IFlexiFieldGeneric
    {
        void SetParentEntity(EntityDefinition parent);
        string GetFlexiTableName(string flexiGroup);
        IEnumerable<string> GetFlexiGroups(string client, TAttId attributeId);
        DataCarrier SelectBatch(string client, string attributeId, string[] dimValues);
        void ValidateFlexiField(IRow row, string column, bool empty);
        void SetRowCreationStatus(DataCarrier dataCarrier, IRow row, bool created);
    }

    public interface IFlexiField
    {
        DataCarrier Get(TAttId attributeId);
    }

    internal sealed class FlexiFieldGeneric : IFlexiFieldGeneric, IFlexiField
    {
        public void SetParentEntity(EntityDefinition parent) { }

        /// <summary>The group's value table (aagflexiheader.table_name).</summary>
        public string GetFlexiTableName(string flexiGroup)
        {
            var t = ErpTables.Read("SELECT table_name FROM aagflexiheader WHERE flexi_gr_id = @flexi_gr_id", "flexi_gr_id", flexiGroup);
            var name = t.Rows.Count == 0 ? null : Convert.ToString(t.Rows[0][0]);
            return string.IsNullOrEmpty(name) ? "afx" + (flexiGroup ?? "").ToLowerInvariant() : name;
        }

        public IEnumerable<string> GetFlexiGroups(string client, TAttId attributeId)
        {
            // The groups connected to the attribute (acrflexiconnect).
            return ErpTables.Read("SELECT flexi_gr_id FROM acrflexiconnect WHERE client = @client AND attribute_id = @attribute_id AND status = 'N'",
                    "client", client, "attribute_id", attributeId.AttributeId)
                .Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray();
        }

        public DataCarrier SelectBatch(string client, string attributeId, string[] dimValues)
        {
            var dc = new DataCarrier();
            foreach (var group in GetFlexiGroups(client, new TAttId(client, attributeId)))
            {
                var table = GetFlexiTableName(group);
                if (!ErpTables.Exists(table)) continue;
                var sql = new Sql("SELECT * FROM " + table + " WHERE client = @client AND attribute_id = @attribute_id AND dim_value IN (" +
                                  string.Join(", ", dimValues.Select((v, i) => "@v" + i)) + ")");
                sql["client"] = client;
                sql["attribute_id"] = attributeId;
                for (int i = 0; i < dimValues.Length; i++) sql["v" + i] = dimValues[i];
                EntityStore.LoadTable(dc, table, sql);
            }
            return dc;
        }

        public DataCarrier Get(TAttId attributeId)
        {
            var dc = new DataCarrier();
            foreach (var group in GetFlexiGroups(attributeId.Client, attributeId))
                if (ErpTables.Exists(GetFlexiTableName(group)))
                    EntityStore.AddDbColumns(dc, GetFlexiTableName(group));
            return dc;
        }

        public void ValidateFlexiField(IRow row, string column, bool empty) { }

        public void SetRowCreationStatus(DataCarrier dataCarrier, IRow row, bool created) { }
    }
}

namespace Agresso.Interface.Fundamentals.DocArchive
{
    public interface IDocLibrary { }
    public interface IDocType { }
    public interface IDocSystem { }
}

namespace Agresso.Interface.ApplicationServices.DocArchiveServices
{
    using Agresso.Interface.DocArchive;
    using Agresso.Interface.Fundamentals.DocArchive;

    public interface IDocLibraryProvider
    {
        DataCarrier GetForClient(string client, bool includeInactive);
    }

    public interface IDocTypeProvider
    {
        DataCarrier GetDocType(string docLibrary, string docType);
    }

    public interface IDocSystemProvider
    {
        DataCarrier SearchDocument(ClientContext client, string docSystemId, string revisionGuid, string docLibrary, string docType, DataCarrier indexValues);
        void CreateNewDocumentBin(ClientContext client, string docSystemId, string docGuid, DataCarrier document, byte[] content, string title, string freeText);
    }

    /// <summary>
    /// The document archive: libraries (adslibrary), document types (adsdoctypehead), documents
    /// (adsdocument, content in file_content) and their index values (adsindexvalue).
    /// </summary>
    internal sealed class DocArchive : IDocLibrary, IDocLibraryProvider, IDocType, IDocTypeProvider, IDocSystem, IDocSystemProvider
    {
        public DataCarrier GetForClient(string client, bool includeInactive)
        {
            var dc = new DataCarrier();
            EntityStore.Load(dc, new EntityQuery(typeof(LibraryEntity)).AddFilter("client", client));
            return dc;
        }

        public DataCarrier GetDocType(string docLibrary, string docType)
        {
            var dc = new DataCarrier();
            EntityStore.Load(dc, new EntityQuery(typeof(DocTypeHeaderEntity)).AddFilter("doc_library", docLibrary).AddFilter("doc_type", docType));
            return dc;
        }

        /// <summary>Documents of the library and type whose index values equal the given ones.</summary>
        public DataCarrier SearchDocument(ClientContext client, string docSystemId, string revisionGuid, string docLibrary, string docType, DataCarrier indexValues)
        {
            var sql = new Sql("SELECT d.* FROM adsdocument d WHERE d.doc_library = @doc_library AND d.doc_type = @doc_type");
            sql["doc_library"] = docLibrary;
            sql["doc_type"] = docType;
            int i = 0;
            foreach (var index in indexValues.GetEntities<DocIndexValueEntity>())
            {
                sql.Append(" AND EXISTS (SELECT 1 FROM adsindexvalue x WHERE x.doc_guid = d.doc_guid AND x.sequence_no = @s" + i + " AND x.index_value = @v" + i + ")");
                sql["s" + i] = index.SequenceNo;
                sql["v" + i] = index.IndexValue;
                i++;
            }
            var dc = new DataCarrier();
            EntityStore.LoadTable(dc, "adsdocument", sql, typeof(DocumentEntity));
            return dc;
        }

        public void CreateNewDocumentBin(ClientContext client, string docSystemId, string docGuid, DataCarrier document, byte[] content, string title, string freeText)
        {
            EntityStore.Save(document);
            var sql = new Sql("UPDATE adsdocument SET file_content = @content WHERE doc_guid = @doc_guid");
            sql["content"] = content;
            sql["doc_guid"] = docGuid;
            DatabaseContext.Current.Execute(sql);
        }
    }
}

namespace Agresso.Foundation.Queries
{
    /// <summary>Sets or clears one bit of a bflag value.</summary>
    public static class BFlagConverter
    {
        public static int SetBit(int flags, int bit, bool on) => on ? flags | bit : flags & ~bit;
    }
}

namespace Agresso.Interface.Fundamentals.Constants
{
    /// <summary>Names of system parameters.</summary>
    public static class SysParameter
    {
        public const string HS_EQUAL_ID = "HS_EQUAL_ID";
        public const string DEF_PERIOD_FROM = "DEF_PERIOD_FROM";
        public const string DEF_PERIOD_TO = "DEF_PERIOD_TO";
    }
}
