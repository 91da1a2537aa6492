/*
 * Maps balance master file records to BalanceEntity rows whose attribute is fixed to "C0".
 * GetSelectQuery loads candidate rows for the current client. GetFilterQuery matches one record to
 * a row by client, dimension value, value id, start date and the second attribute and value pair.
 * MapToEntity copies the fields in, then counts cached rows for the same value and dimension whose
 * periods overlap the new one.
 */
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;
using CALVAREN;
using System;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Utility;
using CALVAREN.ExceptionModel;

internal sealed class BalanceMasterFileMapper : MasterFileImporter<IBalance, BalanceEntity> {

    protected override bool IsEnabledByDefault  => false;

    /// <summary>
    /// Restricts rows to this client and attribute C0, and to the id sets that GetIdFilter returns
    /// for each key field.
    /// </summary>
    protected internal override EntityQuery GetSelectQuery() {
        var ret = new EntityQuery(typeof (BalanceEntity));
        ret.AddFilter("client", GetClient());
        ret.AddFilter("attribute_id", BinOpType.Equals, "C0");
        ret.AddFilter("dim_value", BinOpType.In, GetIdFilter("DimValue"));
        ret.AddFilter("value_id", BinOpType.In, GetIdFilter("ValueId"));
        ret.AddFilter("attribute_id2", BinOpType.In, GetIdFilter("AttributeId2"));
        ret.AddFilter("dim_value2", BinOpType.In, GetIdFilter("DimValue2"));

        return ret;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile mf) {

        // Null strings become empty so each key is compared with a value rather than null, and
        // date_from is part of the key, so several periods for one dimension and value are
        // separate rows.
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client).And()
            .AppendExpression("dim_value", TempTableOperator.Equals, mf.GetFieldValue<string>("DimValue") ?? String.Empty).And()
            .AppendExpression("value_id", TempTableOperator.Equals, mf.GetFieldValue<string>("ValueId") ?? String.Empty).And()
            .AppendExpression("date_from", TempTableOperator.Equals, mf.GetFieldValue<DateTime>("DateFrom")).And()
            .AppendExpression("attribute_id2", TempTableOperator.Equals, mf.GetFieldValue<string>("AttributeId2") ?? String.Empty).And()
            .AppendExpression("dim_value2", TempTableOperator.Equals, mf.GetFieldValue<string>("DimValue2") ?? String.Empty);
    }

    protected internal override void MapToEntity(IMasterFile masterFile, BalanceEntity entity)
    {
        base.MapToEntity(masterFile, entity);

        // Kept equal to the "C0" filter in GetSelectQuery so mapped rows are found again by later
        // selects.
        entity.AttributeId = "C0";
        entity.DimValue = masterFile.GetFieldValue<string>("DimValue");
        entity.ValueId = masterFile.GetFieldValue<string>("ValueId");
        entity.DateFrom = masterFile.GetFieldValue<DateTime>("DateFrom");

        // Only an insert sets DateTo directly and runs the different-value check on the key
        // fields.
        if (masterFile.Operation == Operation.Insert) {
            entity.DateTo = masterFile.GetFieldValue<DateTime>("DateTo");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "DimValue", "dim_value");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "ValueId", "value_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "DateFrom", "date_from");
        }

        SetAndValidateIfValueIsDifferent(entity, masterFile, "DateTo", "date_to");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId2", "attribute_id2");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "DimValue2", "dim_value2");

        MapEntityFromMasterFile(entity, masterFile);

        // Runs last so the check sees the entity's final dates.
        CheckOverlapingDates(entity);
    }

    private void CheckOverlapingDates(BalanceEntity entity) {

        // Two periods overlap when each starts before the other ends, so touching ends do not
        // count: an entity from 1 Jan to 1 Mar against a row from 1 Mar to 1 Jun gives 1 Jan < 1
        // Jun true, but 1 Mar < 1 Mar false.
        int i = GetCache().SelectEntities<BalanceEntity>($"value_id = '{EscapeFilterValue(entity.ValueId)}' AND dim_value = '{EscapeFilterValue(entity.DimValue)}'")
            .Count(balance => entity.DateFrom < balance.DateTo && balance.DateFrom < entity.DateTo);

        // The threshold lets one match pass, such as the entity's own row when the cache holds it.
        if (i > 1)
            GetServiceContext().AddError(new Exception($"Overlapping in dates with resource_id = '{entity.DimValue}' and value = '{entity.ValueId}'"));
    }

    /// <summary>
    /// Doubles single quotes so a value fits inside a quoted filter literal; null stays null.
    /// </summary>
    private static string EscapeFilterValue(string value) {
        return value?.Replace("'", "''");
    }
}
