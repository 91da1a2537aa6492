/*
 * Maps imported relation rows of an asset onto AssetRelvalueEntity rows. Several stored rows can
 * share the same client, asset and relation attribute. They are loaded once per filter, cached in
 * Entities sorted by DateFrom and then RelValue, and the imported LineNo picks one by index. When
 * no row exists at that index, a new row is created. Mapping fills the ids from the parent, takes
 * DateFrom from the parent entity's cap_date_from, and leaves DateTo open at TDate.Max.
 */
using System;
using System.Linq;
using Agresso.Interface.Financials.Asset.Asset;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Asset
{
  /// <summary>
  /// Service class for Asset relations.
  /// </summary>
  internal class AssetRelationService : BaseMultipleRelationService<IAsset, AssetRelvalueEntity>
  {
      internal AssetRelationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

    protected override string RelatedMasterFileName => "_Relation";

    /// <summary>
    /// The empty body means no extra step runs before the entity action.
    /// </summary>
    protected override void BeforeEntityAction(AssetRelvalueEntity aRelationEntity)
    {
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile aMasterFile, AssetRelvalueEntity aRelationEntity)
    {
      // LineNo serves only as a list index during retrieval, and it is removed from the imported
      // row before base mapping.
      RemoveField(aMasterFile, "LineNo", false);
      aRelationEntity.AssetId = aMasterFile.ParentMasterFile.Id;
      aRelationEntity.AttributeId = aMasterFile.ParentMasterFile.AttributeId;
      aRelationEntity.RelAttrId = aMasterFile.GetFieldValue<string>("RelAttrId");
      aRelationEntity.DateFrom = CurrentParentEntity.GetDate("cap_date_from");
      aRelationEntity.DateTo = (DateTime)TDate.Max;

      // The defaults of 100 percent and a Value1 of zero apply only to new rows that lack those
      // fields. Existing rows keep their stored values.
      if (!aMasterFile.FieldExists("Percentage", true))
        if (RowAdded)
          aRelationEntity.Percentage = 100;

      if (!aMasterFile.FieldExists("Value1", true))
        if (RowAdded)
          aRelationEntity.Value1 = 0;
      base.MapToRelatedEntity(aMasterFile, aRelationEntity);
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile aRelation)
    {
      return new TempTableQuery()
        .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
        .AppendExpression("asset_id", TempTableOperator.Equal, aRelation.ParentMasterFile.Id).And()
        .AppendExpression("rel_attr_id", TempTableOperator.Equal, aRelation.GetFieldValue<string>("RelAttrId"));
    }

    protected override AssetRelvalueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile aRelation, TempTableQuery aWhereClause)
    {
      // The cache is keyed by the filter expression text. The first call for a filter queries the
      // data carrier, and later calls reuse the sorted list.
      if (!Entities.ContainsKey(aWhereClause.FilterExpression))
        Entities.Add(aWhereClause.FilterExpression,
          CalvarenDataCarrier.SelectEntities<AssetRelvalueEntity>(aWhereClause, false)
            .OrderBy(entity => entity.DateFrom).ThenBy(entity => entity.RelValue).ToList());

      var i = aRelation.GetFieldValue<int>("LineNo");  

      // The index is zero-based. With three matching rows, LineNo 0 to 2 returns them, while
      // LineNo 3 returns null, which leads to a new row.
      return Entities[aWhereClause.FilterExpression].Count > i ? Entities[aWhereClause.FilterExpression][i] : null;
    }

    protected override AssetRelvalueEntity RetrieveRelatedEntity(IRelatedMasterFile aRelation)
    {
      var filter = GetFilterQuery(aRelation);
      var entity = RetrieveEntityFromDataCarrier(aRelation, filter);
      if (entity == null)
      {
        entity = CreateRowAndRetrieveAsEntity();
      }
      else
      {
        // For a found entity, the flags follow its row state: New counts as added and Clean counts
        // as existing.
        RowAdded = entity.RowState == RowStateType.New;
        RowExists = entity.RowState == RowStateType.Clean;
      }

      return entity;
    }
  }
}
