/*
 * Imports rate records from master files into rate entities and refuses to save when new rates
 * clash in time. Before parsing, master files whose attribute is not "C0" are dropped. Existing
 * rates are selected by client and key-pattern filters. Each master file is matched to an existing
 * row by its key fields plus start date. Before saving, new entities with the same key are checked
 * pairwise for overlapping date ranges.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class RateMasterFileHandler : MasterFileImporter<IRate, RateEntity>
{
    protected override bool IsEnabledByDefault()
    {
        // The import stays off unless it is switched on elsewhere.
        return false;
    }

    protected internal override EntityQuery? GetSelectQuery()
    {
        var query = new EntityQuery(typeof(RateEntity));
        query.AddFilter("client", GetClient());
        // Like filters let each key field be narrowed by a pattern from the identifier filter
        // settings.
        query.AddFilter("value_id", BinOpType.Like, GetIdFilter("ValueId"));
        query.AddFilter("attribute_id", BinOpType.Like, GetIdFilter("AttributeId"));
        query.AddFilter("attribute_id2", BinOpType.Like, GetIdFilter("AttributeId2"));
        query.AddFilter("dim_value", BinOpType.Like, GetIdFilter("DimValue"));
        query.AddFilter("dim_value2", BinOpType.Like, GetIdFilter("DimValue2"));

        return query;
    }

    protected internal override TempTableQuery? GetFilterQuery(IMasterFile masterFile)
    {
        var query = new TempTableQuery();

        // Missing string fields are compared as empty strings, so a null key field in a master
        // file only matches an empty column.
        query.AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
            .And().AppendExpression("value_id", TempTableOperator.Equal, masterFile.GetFieldValue<string>("ValueId") ?? string.Empty)
            .And().AppendExpression("attribute_id", TempTableOperator.Equal, masterFile.GetFieldValue<string>("AttributeId") ?? string.Empty)
            .And().AppendExpression("attribute_id2", TempTableOperator.Equal, masterFile.GetFieldValue<string>("AttributeId2") ?? string.Empty)
            .And().AppendExpression("dim_value", TempTableOperator.Equal, masterFile.GetFieldValue<string>("DimValue") ?? string.Empty)
            .And().AppendExpression("dim_value2", TempTableOperator.Equal, masterFile.GetFieldValue<string>("DimValue2") ?? string.Empty)
            .And().AppendExpression("date_from", TempTableOperator.Equal, masterFile.GetFieldValue<DateTime?>("DateFrom"));

        return query;
    }

    protected internal override bool BeforeStartParsing()
    {
        // ToList takes a snapshot first, because removing items while the query still enumerates
        // the same collection would break the enumeration.
        foreach (var masterFile in GetServiceContext().MasterFiles.Where(x => x.GetFieldValue<string>("AttributeId") != "C0").ToList())
        {
            GetServiceContext().MasterFiles.TryRemove(masterFile);
        }

        return base.BeforeStartParsing();
    }

    /// <inheritdoc />
    protected internal override void MapToEntity(IMasterFile masterFile, RateEntity entity)
    {
        base.MapToEntity(masterFile, entity);
        // Key and date fields are set before the general field mapping runs.
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ValueId", "value_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId", "attribute_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId2", "attribute_id2");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "DateTo", "date_to");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "DateFrom", "date_from");
        MapEntityFromMasterFile(entity, masterFile);
    }

    /// <inheritdoc />
    protected internal override bool BeforeSave()
    {
        // A single overlap in any group stops the whole save, after every group has been checked
        // and reported.
        if (CheckOverlapsExistsBetweenEntities())
        {
            return false;
        }

        return base.BeforeSave();
    }

    private bool CheckOverlapsExistsBetweenEntities()
    {
        var hasOverLaps = false;

        // Only entities with status "N" are checked, so existing rows that are not flagged are
        // never compared.
        var entities = GetEntityProducer().GetEntities<RateEntity>().Where(x => x.Status == "N");

        var overlappingEntities = entities.GroupBy(x => new
        {
            x.ValueId,
            x.AttributeId,
            x.DimValue,
            x.AttributeId2,
            x.DimValue2
        });

        foreach (var group in overlappingEntities.Select(x => x.ToArray()))
        {
            // Ranges overlap only when each starts before the other ends, so touching ranges pass:
            // days 1–10 and 10–20 give 10 > 10, which is false.
            if (group.SelectMany(x => group, (first, second) => new { first, second })
                .Where(x => !x.first.Equals(x.second))
                .Where(x => x.first.DateFrom < x.second.DateTo && x.first.DateTo > x.second.DateFrom)
                .Select(x => x.first)
                .Distinct()
                .Any())
            {

                // One error is raised per group, naming the first entity's identifiers rather than
                // each clashing pair.
                var entity = group.First();
                GetServiceContext().AddError($"Value reference: {entity.DimValue}, Attribute: {entity.AttributeId}, Attribute value {entity.ValueId}. Have overlapped dates.");
                hasOverLaps = true;
            }
        }

        return hasOverLaps;
    }
}
