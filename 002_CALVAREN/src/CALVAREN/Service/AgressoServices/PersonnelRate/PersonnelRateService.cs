/*
 * Imports personnel rate master files as rate entities. Before parsing, every master file whose
 * AttributeId is not "C0" is removed, so later steps only see "C0" rows. Mapping copies the key
 * and date fields onto each entity. Before saving, new entities that share a key are checked for
 * overlapping date ranges, and any overlap stops the save.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.PersonnelRate
{
  internal sealed class PersonnelRateService : BaseMasterFileService<IRate, RateEntity>
  {
      internal PersonnelRateService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

    protected override bool HasAutoNumbering => false;

    protected internal override EntityQuery GetSelectQuery()
    {
      EntityQuery selectQuery = new EntityQuery(typeof(RateEntity));

      // Loads only this client's rates whose key fields match the id lists that GetIdFilter
      // returns for each field.
      selectQuery.AddFilter("client", Client);
      selectQuery.AddFilter("value_id", BinOpType.InList, GetIdFilter("ValueId"));
      selectQuery.AddFilter("attribute_id", BinOpType.InList, GetIdFilter("AttributeId"));
      selectQuery.AddFilter("attribute_id2", BinOpType.InList, GetIdFilter("AttributeId2"));
      selectQuery.AddFilter("dim_value", BinOpType.InList, GetIdFilter("DimValue"));
      selectQuery.AddFilter("dim_value2", BinOpType.InList, GetIdFilter("DimValue2"));

      return selectQuery;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
      // A stored row matches on client, the full key and DateFrom, so the same key with another
      // start date is a separate row. Missing optional fields are compared as empty strings, but
      // ValueId is not defaulted.
      return new TempTableQuery()
        .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
        .AppendExpression("value_id", TempTableOperator.Equal, masterFile.GetFieldValue<string>("ValueId")).And()
        .AppendExpression("attribute_id", TempTableOperator.Equal, (masterFile.GetFieldValue<string>("AttributeId") ?? String.Empty)).And()
        .AppendExpression("attribute_id2", TempTableOperator.Equal, (masterFile.GetFieldValue<string>("AttributeId2") ?? string.Empty)).And()
        .AppendExpression("dim_value", TempTableOperator.Equal, (masterFile.GetFieldValue<string>("DimValue") ?? string.Empty)).And()
        .AppendExpression("dim_value2", TempTableOperator.Equal, (masterFile.GetFieldValue<string>("DimValue2") ?? string.Empty)).And()
        .AppendExpression("date_from", TempTableOperator.Equal, masterFile.GetFieldValue<DateTime>("DateFrom"));
    }

    protected internal override bool BeforeStartParsing()
    {
      IMasterFile deletedFile = null;
      // ToList copies the matches first, so removals don't change the sequence being walked. A
      // null AttributeId also differs from "C0" and is removed.
      foreach (IMasterFile mf in Ctx.MasterFiles.Where(x => x.GetFieldValue<string>("AttributeId") != "C0").ToList())
      {
        deletedFile = mf;
        Ctx.MasterFiles.TryRemove(deletedFile);
      }

      return base.BeforeStartParsing();
    }

    protected internal override bool BeforeSave()
    {
      // Errors are already recorded, so the save simply stops.
      if (OverlappingExistsForRatesWithSameIds())
        return false;

      return base.BeforeSave();
    }

    protected internal override void MapToEntity(IMasterFile masterFile, RateEntity entity)
    {
      base.MapToEntity(masterFile, entity);

      SetAndValidateIfValueIsDifferent(entity, masterFile, "ValueId", "value_id");
      SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId", "attribute_id");
      SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId2", "attribute_id2");
      SetAndValidateIfValueIsDifferent(entity, masterFile, "DateTo", "date_to");
      SetAndValidateIfValueIsDifferent(entity, masterFile, "DateFrom", "date_from");

      MapEntityFromMasterFile(entity, masterFile);
    }

    private bool OverlappingExistsForRatesWithSameIds()
    {
      bool returnValue = false;
      // Only entities with status "N" are checked, grouped by all five key fields.
      var entities = CalvarenDataCarrier.GetEntities<RateEntity>()
        .Where(x => x.Status == "N")
        .GroupBy(x => new
          {
            x.ValueId,
            x.AttributeId,
            x.DimValue,
            x.AttributeId2,
            x.DimValue2
          })
        .Select(x => x.ToArray());

      foreach (var group in entities)
      {
        // Each entity is paired with every other entity in its group. With strict comparisons, 1
        // Jan–1 Feb and 1 Feb–1 Mar don't overlap, but 1 Jan–15 Feb and 1 Feb–1 Mar do.
        if (group.SelectMany(fst => group, (fst, snd) => new {first = fst, second = snd})
          .Where(x => !x.first.Equals(x.second))
          .Where(x =>
            x.first.DateFrom < x.second.DateTo &&
            x.first.DateTo > x.second.DateFrom)
          .Select(x => x.second)
          .Distinct()
          .Any())
        {
          // One error is added per overlapping group, naming its first entity. The loop continues
          // so every such group is reported.
          var entity = group.First();
          Ctx.AddError("Value reference: " + entity.DimValue + ", Attribute: " + entity.AttributeId + ", Attribute value " + entity.ValueId + ". Have overlapped dates.");
          returnValue = true;
        }
      }

      return returnValue;
    }
  }
}
