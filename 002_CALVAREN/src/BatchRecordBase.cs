/*
 * Builds a parameterised INSERT statement for one record. Each subclass names the target table
 * and, in FillFromMasterFile, adds column/value pairs through AddColumn and its helpers.
 * BuildInsertSql stores the parameter carrier, clears the pair list, lets the subclass fill it,
 * and then emits one column and one parameter per pair, in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Agresso.Interface.Common;
using Agresso.Interface.Common.Definition;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.Fundamentals.Reporting.Definition;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Meta.Definition;
using Agresso.Module.Fundamentals;
using Agresso.Server.Foundation;
using Agresso.Types;

using CALVAREN.Service.Base;
using CALVAREN.Data.Base;
using CALVAREN.Definition.Structures;
using CALVAREN.Common;

using ae = CALVAREN.Data.Base.CalvarenPersistenceExtensions;
using Agresso.Interface.ProcurementAndSales.Product;
using CALVAREN.Entity;

internal abstract class BatchRecordBase {
    #region Fields

    /// <summary>
    /// Set on each BuildInsertSql call, before FillFromMasterFile runs, so helpers such as
    /// AddProductValueOne can read entities from it.
    /// </summary>
    private Agresso.Meta.DataCarrier              _parameters;

    #endregion

    #region Constructors

    protected BatchRecordBase() {
    }

    #endregion

    #region Abstract Methods

    protected abstract string GetTableName();
    internal abstract void FillFromMasterFile(IMasterFile mf, IRelatedMasterFile imf);

    #endregion

    #region Virtual Methods

    protected Agresso.Meta.DataCarrier GetParameters() { return _parameters; }

    protected void SetDataCarrier(Agresso.Meta.DataCarrier parameters) { _parameters = parameters; }

    protected virtual string GetHeaderTableName() { return _inputTableHeaderName; }

    #endregion

    #region Private Methods

    /// <summary>
    /// Always empty, so GetHeaderTableName returns an empty string unless a subclass overrides it.
    /// </summary>
    private readonly string                                 _inputTableHeaderName = string.Empty;
    /// <summary>
    /// Insertion order becomes both the column order and the value order of the INSERT.
    /// </summary>
    private readonly List<KeyValuePair<string, object>>     _attributesList = new List<KeyValuePair<string, object>>();

    private List<KeyValuePair<string, object>> GetAttributesList() {
        return _attributesList;
    }

    #endregion

    #region Sql Methods

    internal Sql BuildInsertSql(IMasterFile mf, IRelatedMasterFile imf, DataCarrier parameters) {
        SetDataCarrier(parameters);
        // Clearing the list lets one instance be reused for each record without carrying over
        // earlier columns.
        GetAttributesList().Clear();

        FillFromMasterFile(mf, imf);
        var sql = new Sql();
        sql.InsertInto(GetTableName()).ParentOpen();
        // Every pair except the last is followed by a comma. For columns a, b, c this gives "(a,
        // b, c) VALUES (" and then the three parameters. With no columns, Last() throws.
        for (var i = 0; i < GetAttributesList().Count - 1; i++) {
            sql.ColumnName(GetAttributesList()[i].Key).Comma();
        }
        sql.ColumnName(GetAttributesList().Last().Key).Values(); 

        for (var i = 0; i < GetAttributesList().Count - 1; i++) {
            sql.Param(GetAttributesList()[i].Key, GetAttributesList()[i].Value).Comma();
        }
        sql.Param(GetAttributesList().Last().Key, GetAttributesList().Last().Value).ValuesEnd();
        return sql;
    }

    /// <summary>
    /// Adds the field value as a column unless it is null or an unset date.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="mf"></param>
    /// <param name="strValue1">Field name in the master file</param>
    /// <param name="strValue2">Column name in the input table</param>
    protected internal void GetString<T>(IMasterFileBase mf, string strValue1, string strValue2) {
        var t = mf.GetFieldValue<T>(strValue1);
        // Null values are skipped, and so are DateTime values equal to DateTime.MinValue, which
        // are treated as unset dates.
        if (t != null && ((typeof(T) == typeof(DateTime) && (DateTime)(object)t > DateTime.MinValue) || (typeof(T) != typeof(DateTime)))) {
            AddColumn(strValue2, t);
        }
    }

    protected internal void AddProductValueOne(IRelatedMasterFile mf) {
        var val1 = mf.GetFieldValue<double>("Value1");
        var articleCode = mf.GetFieldValue<string>("Article");

        // If the row's article matches any loaded ProductEntity, Value_1 is forced to 1. Otherwise
        // the master file's Value1 is used.
        if (GetParameters().GetEntities<ProductEntity>().Where(x => x.Article == articleCode).Any()) {
            AddColumn("Value_1", 1);
        } else {
            AddColumn("Value_1", val1);
        }
    }

    protected internal void AddPercentField(IMasterFileBase mf, string strValue1, string strValue2) {
        var d    = mf.GetFieldValue<double>(strValue1);
        // Converts a percentage to a fraction, for example 25 becomes 0.25.
        var dVal = d / 100;
        AddColumn(strValue2, dVal);
    }

    protected void AddColumn(string strValue, object oValue) {
        GetAttributesList().Add(new KeyValuePair<string,object>(strValue, oValue));
    }

    #endregion
}
