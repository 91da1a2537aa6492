/*
 * Maps each relation row of an asset master file onto an AssetRelvalueEntity and finds the stored
 * entity that row stands for. RetrieveRelatedEntity builds a filter on client, asset id and
 * related attribute id. RetrieveEntityFromDataCarrier then loads the matching entities once per
 * filter, sorts them by start date and then value, and picks one by the row's LineNo. With no
 * match it falls back to CreateRowAndRetrieveAsEntity.
 */
using System;
using System.Linq;
using Agresso.Types;
using Agresso.Meta;
using Agresso.Interface.Financials.Asset.Asset;
using CALVAREN.Definition.Structures;

internal sealed class AssetRelvalueRelation : RelatedEntitySyncBase<IAsset, AssetRelvalueEntity>
{
    protected override string GetRelatedMasterFileName() {
        return "_Relation";
    }
    
    protected override void BeforeEntityAction(AssetRelvalueEntity entity) {
    }
    
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, AssetRelvalueEntity entity) {
        this.RemoveField(relatedMasterFile, "LineNo", false);
        entity.AssetId = relatedMasterFile.ParentMasterFile.Id;
        entity.AttributeId = relatedMasterFile.ParentMasterFile.AttributeId;
        entity.RelAttrId = relatedMasterFile.GetFieldValue<string>("RelAttrId");
        entity.DateFrom = this.GetUseCaseEntity().GetDate("cap_date_from");
        entity.DateTo = TDate.Max;
        // Percentage defaults to 100 and Value1 to 0 only when the row lacks the field and
        // SuppressSetModified is true, which RetrieveRelatedEntity sets for a found entity still
        // in Insert state.
        if (!relatedMasterFile.FieldExists("Percentage", true)) {
            if (this.SuppressSetModified) {
                entity.Percentage = 100;
            }
        }
        if (!relatedMasterFile.FieldExists("Value1", true)) {
            if (this.SuppressSetModified) {
                entity.Value1 = 0;
            }
        }
        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
    
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile) {
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, this.GetServiceContext().Client).And().AppendExpression("asset_id", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id).And().AppendExpression("rel_attr_id", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("RelAttrId"));
    }
    
    protected override AssetRelvalueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile relatedMasterFile, TempTableQuery query) {
        // The cache is keyed by the filter text, so each asset and attribute pair queries the data
        // carrier once and later rows reuse the sorted list.
        if (!this.relatedEntitiesByName.ContainsKey(query.FilterExpression)) {
            this.relatedEntitiesByName.Add(query.FilterExpression, this.GetDataCarrier().SelectEntities<AssetRelvalueEntity>(query, false).OrderBy(x => x.DateFrom).ThenBy(x => x.RelValue).ToList());
        }
        int lineNo = relatedMasterFile.GetFieldValue<int>("LineNo");
        // LineNo is a zero-based position in the sorted list. With 3 matches, LineNo 0 to 2 return
        // an entity and LineNo 3 returns null.
        if (this.relatedEntitiesByName[query.FilterExpression].Count > lineNo) {
            return this.relatedEntitiesByName[query.FilterExpression][lineNo];
        }
        return null;
    }
    
    protected override AssetRelvalueEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile) {
        var query = this.GetFilterQuery(relatedMasterFile);
        AssetRelvalueEntity relatedEntity = this.RetrieveEntityFromDataCarrier(relatedMasterFile, query);
        if ((relatedEntity == null)) {
            relatedEntity = this.CreateRowAndRetrieveAsEntity();
        }
        else {
            // These flags are set only for a found entity, and a found entity in Delete state
            // skips validation.
            this.SuppressSetModified = (relatedEntity.RowState == RowStateType.Insert);
            this.SkipValidation = (relatedEntity.RowState == RowStateType.Delete);
        }
        return relatedEntity;
    }
}
