/*
 * Synchronises the aglrelvalue rows that hold an attribute's relation values. RetrieveValues
 * preloads the rows for one or many attribute values in a single select built from a quoted IN
 * list, and merges them into the data carrier. For each related masterfile, RetrieveRelatedEntity
 * filters by client, attribute, RelAttrId and attribute value. It picks the existing row at the
 * LineNo position or creates a new one. MapToRelatedEntity then fills the key fields and the
 * defaults before copying the remaining fields.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

#nullable enable

/// <summary>
/// Override of class RelatedEntitySyncBase
/// </summary>
internal sealed class RelValueRelationLoader : RelatedEntitySyncBase<IRelValue, RelValueEntity>
{
    #region Abstract implementation

    /// <inheritdoc />
    protected override string GetRelatedMasterFileName() => "_Relation";

    /// <inheritdoc />
    public override void RetrieveValues(IMasterFile masterFile)
    {
        // Quotes are doubled inside the id, so ab'c becomes ('ab''c'). A null id becomes an empty
        // element, giving ('').
        string in_statement = "('" + string.Join("','", new[] { EscapeQuotes(masterFile.Id) }) + "')";

        RetrieveValuesByInStatement(in_statement);
    }

    /// <inheritdoc />
    public override void RetrieveValues(string[] ids)
    {
        // The ids {"A", "B"} give ('A','B'). An empty array also yields ('').
        string in_statement = "('" + string.Join("','", ids.Select(EscapeQuotes)) + "')";

        RetrieveValuesByInStatement(in_statement);
    }

    /// <inheritdoc />
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, RelValueEntity entity)
    {
        // LineNo is used only to pick a cached row by position, and it is removed before the final
        // field copy.
        RemoveField(relatedMasterFile, "LineNo", false);

        entity.AttributeId = relatedMasterFile.ParentMasterFile.AttributeId;
        entity.Client = GetServiceContext().Client;
        entity.AttValue = relatedMasterFile.Id;
        entity.RelAttrId = relatedMasterFile.GetFieldValue<string>("RelAttrId");

        // Each of these four defaults applies only when the field is absent and
        // SuppressSetModified is set. DateFrom gets the minimum date, DateTo the maximum,
        // Percentage 100 and Value1 0. Supplied fields are copied afterwards by
        // MapEntityFromMasterFile.
        if (!relatedMasterFile.FieldExists("DateFrom", true) && SuppressSetModified)
        {
            entity.DateFrom = (DateTime)Agresso.Types.TDate.Min;
        }

        if (!relatedMasterFile.FieldExists("DateTo", true) && SuppressSetModified)
        {
            entity.DateTo = (DateTime)Agresso.Types.TDate.Max;
        }

        if (!relatedMasterFile.FieldExists("Percentage", true) && SuppressSetModified)
        {
            entity.Percentage = 100;
        }

        if (!relatedMasterFile.FieldExists("Value1", true) && SuppressSetModified)
        {
            entity.Value1 = 0;
        }

        MapEntityFromMasterFile(entity, relatedMasterFile);
    }

    /// <inheritdoc />
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile) =>
        new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
            .And()
            .AppendExpression("attribute_id", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.AttributeId)
            .And()
            .AppendExpression("rel_attr_id", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("RelAttrId"))
            .And()
            .AppendExpression("att_value", TempTableOperator.Equal, relatedMasterFile.Id);

    /// <inheritdoc />
    protected override RelValueEntity? RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
    {
        TempTableQuery query = GetFilterQuery(relatedMasterFile);

        RelValueEntity? entity = RetrieveEntityFromDataCarrier(relatedMasterFile, query);

        // When no row exists at that position, a new row is created. An existing row instead sets
        // SkipValidation.
        if (entity == null)
        {
            entity = CreateRowAndRetrieveAsEntity();
        }
        else
        {
            SkipValidation = true;
        }

        // Default values are applied to new and existing rows alike.
        GetUseCase().SetDefaultValues(entity, true);

        return entity;
    }

    /// <inheritdoc />
    protected override RelValueEntity? RetrieveEntityFromDataCarrier(IRelatedMasterFile relatedMasterFile, TempTableQuery query)
    {
        // Rows are cached per filter text. The first lookup selects every matching row, ordered by
        // DateFrom and then RelValue, and later lookups with the same filter reuse that list.
        if (!relatedEntitiesByName.ContainsKey(query.FilterExpression))
        {
            relatedEntitiesByName.Add(query.FilterExpression, GetDataCarrier()
                .SelectEntities<RelValueEntity>(query, false)
                .OrderBy(relValue => relValue.DateFrom)
                .ThenBy(relValue => relValue.RelValue)
                .ToList());
        }

        // LineNo is a zero-based index into the ordered list. With two rows, LineNo 0 or 1 returns
        // a row, while LineNo 2 returns null and leads to a new row.
        int binding_index = relatedMasterFile.GetFieldValue<int>("LineNo");

        return relatedEntitiesByName[query.FilterExpression].Count > binding_index ? relatedEntitiesByName[query.FilterExpression][binding_index] : null;
    }

    #endregion

    #region Own methods
    /// <summary>
    /// Doubles single quotes so a value can be placed inside a quoted in statement.
    /// </summary>
    /// <param name="value">Value to escape.</param>
    private static string? EscapeQuotes(string? value) => value?.Replace("'", "''");

    /// <summary>
    /// Retrieves values in block based on a given in statement
    /// </summary>
    /// <param name="inStatement">In statement to use for retrieval.</param>
    private void RetrieveValuesByInStatement(string inStatement)
    {
        // Selects every relation value of this masterfile's attribute whose att_value is in the
        // list.
        EntityQuery query = new EntityQuery(typeof(RelValueEntity));
        query.AddFilter("client", GetServiceContext().Client);
        query.AddFilter("attribute_id", BinOpType.eq, GetMasterFileAttributeId());
        // In statement
        query.AddFilter("att_value", BinOpType.@in, inStatement);

        try
        {
            DataCarrier dataCarrier = GetUseCase().Select(GetServiceContext().Client, query, GetUseCase().GetEmpty(GetServiceContext().Client));
            // The rows are merged under aglrelvalue so that later SelectEntities calls find them
            // in the data carrier.
            GetDataCarrier().Merge(dataCarrier, "aglrelvalue");
        }
        catch (Exception ex)
        {
            // A failing select is recorded on the service context and then rethrown as
            // CorruptDatabaseException, with the original exception as inner.
            GetServiceContext().AddError(ex);
            throw new CorruptDatabaseException("AgressoDB is corrupt. See inner details.", ex);
        }
    }
    #endregion
}
