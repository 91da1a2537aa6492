/*
 * Maps each imported depreciation-book row of an asset onto an AssetBookEntity, found by client,
 * asset id and depreciation book id. GetFilterQuery locates the stored row, and MapToRelatedEntity
 * fills it: it copies the book id and the parent asset's attribute ids, then the posting setup,
 * lifetime, base amount and currency, and then each optional field only when the import supplies
 * it, validating each one. A change in any of the four compared fields marks an existing row as
 * modified. Base mapping runs last.
 */
using System;
using Agresso.Interface.CommonExtension;
using Agresso.Interface.Financials.Asset.Asset;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using DateTime = System.DateTime;

namespace CALVAREN.Service.AgressoServices.Asset
{
  /// <summary>
  /// Service class for Asset book.
  /// </summary>
  internal sealed class AssetBookService : BaseMultipleRelationService<IAsset, AssetBookEntity>
  {
      internal AssetBookService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

    protected override string RelatedMasterFileName => "Book";
    

    /// <summary>
    /// Each asset has at most one stored row per book, since the row is keyed by client, the parent
    /// asset id and the imported DeprBookId.
    /// </summary>
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile aRelation)
    {
      return new TempTableQuery()
        .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
        .AppendExpression("asset_id", TempTableOperator.Equal, aRelation.ParentMasterFile.Id).And()
        .AppendExpression("depr_book_id", TempTableOperator.Equal, aRelation.GetFieldValue<string>("DeprBookId"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile aMasterFile, AssetBookEntity aRelationEntity)
    {
      aRelationEntity.AssetId = aMasterFile.ParentMasterFile.Id;
      aRelationEntity.DeprBookId = aMasterFile.GetFieldValue<string>("DeprBookId");
      ValidateField(aRelationEntity, aMasterFile, "depr_book_id", aMasterFile.GetFieldDisplayName("DeprBookId"));
      // The attribute ids come from the parent asset entity, not from the imported book row, so
      // the book row takes on the asset's current attribute values.
      aRelationEntity.AssetAttributeId = CurrentParentEntity.GetString("at_attr_id");
      aRelationEntity.Att1Id = CurrentParentEntity.GetString("att_1_id");
      aRelationEntity.Att2Id = CurrentParentEntity.GetString("att_2_id");
      aRelationEntity.Att3Id = CurrentParentEntity.GetString("att_3_id");
      aRelationEntity.Att4Id = CurrentParentEntity.GetString("att_4_id");
      aRelationEntity.Att5Id = CurrentParentEntity.GetString("att_5_id");
      aRelationEntity.Att6Id = CurrentParentEntity.GetString("att_6_id");
      aRelationEntity.Att7Id = CurrentParentEntity.GetString("att_7_id");

      // The |= operator on bool does not short-circuit, so every SetAndValidateIfValueIsDifferent
      // call runs even after an earlier one returns true. performValidation ends true if any of
      // the four fields differed.
      var performValidation = false;
      performValidation |= SetAndValidateIfValueIsDifferent(aRelationEntity, aMasterFile, "PostSetupId", "post_setup_id");
      performValidation |= SetAndValidateIfValueIsDifferent(aRelationEntity, aMasterFile, "LifeTime", "lifetime");
      performValidation |= SetAndValidateIfValueIsDifferent(aRelationEntity, aMasterFile, "BaseAmount", "base_amount");
      UseCaseValidateField(aRelationEntity, "base_amount");
      performValidation |= SetAndValidateIfValueIsDifferent(aRelationEntity, aMasterFile, "Currency", "currency");
      UseCaseValidateField(aRelationEntity, "currency");
      // Only a row that already existed is flagged as modified. A row added in this run keeps its
      // added state.
      if (!RowAdded && performValidation)
        RowModified = true;

      // Each date is set only when the import has that field, so a missing field leaves the
      // entity's value as it was. All three dates are assigned before any of them is validated.
      if (aMasterFile.FieldExists("CapDateFrom", true))
        aRelationEntity.CapDateFrom = aMasterFile.GetFieldValue<DateTime>("CapDateFrom");
      if (aMasterFile.FieldExists("DateFrom", true))
        aRelationEntity.DateFrom = aMasterFile.GetFieldValue<DateTime>("DateFrom");
      if (aMasterFile.FieldExists("DateTo", true))
        aRelationEntity.DateTo = aMasterFile.GetFieldValue<DateTime>("DateTo");

      if (aMasterFile.FieldExists("CapDateFrom", true))
        ValidateField(aRelationEntity, aMasterFile, "cap_date_from", aMasterFile.GetFieldDisplayName("CapDateFrom"));
      if (aMasterFile.FieldExists("DateFrom", true))
        ValidateField(aRelationEntity, aMasterFile, "date_from", aMasterFile.GetFieldDisplayName("DateFrom"));
      if (aMasterFile.FieldExists("DateTo", true))
        ValidateField(aRelationEntity, aMasterFile, "date_to", aMasterFile.GetFieldDisplayName("DateTo"));

      if (aMasterFile.FieldExists("DeprMethod", true))
      {
        // Only the first three characters of the imported method are kept; a shorter value is
        // kept whole.
        var deprMethod = aMasterFile.GetFieldValue<string>("DeprMethod");
        aRelationEntity.DeprMethod = deprMethod.Substring(0, Math.Min(3, deprMethod.Length));
        ValidateField(aRelationEntity, aMasterFile, "depr_method", aMasterFile.GetFieldDisplayName("DeprMethod"));
      }
      // Frequency is copied as given, with none of the truncation applied to DeprMethod.
      if (aMasterFile.FieldExists("Frequency", true))
      {
        aRelationEntity.Frequency = aMasterFile.GetFieldValue<string>("Frequency");
        ValidateField(aRelationEntity, aMasterFile, "frequency", aMasterFile.GetFieldDisplayName("Frequency"));
      }


      if (aMasterFile.FieldExists("DeprTableId", true))
      {
        aRelationEntity.DeprTableId = aMasterFile.GetFieldValue<string>("DeprTableId");
        ValidateField(aRelationEntity, aMasterFile, "depr_table_id", aMasterFile.GetFieldDisplayName("DeprTableId"));
      }
      // LifeTime is also part of the comparison above. When present, it is assigned again here and
      // validated under the name "LifeTime".
      if (aMasterFile.FieldExists("LifeTime", true))
      {
        aRelationEntity.LifeTime = aMasterFile.GetFieldValue<int>("LifeTime");
        ValidateField(aRelationEntity, aMasterFile, "LifeTime", aMasterFile.GetFieldDisplayName("LifeTime"));
      }
      if (aMasterFile.FieldExists("CapitaliseFlag", true))
      {
        aRelationEntity.CapitaliseFlag = aMasterFile.GetFieldValue<bool>("CapitaliseFlag");
        ValidateField(aRelationEntity, aMasterFile, "capitaliseFlag",
          aMasterFile.GetFieldDisplayName("CapitaliseFlag"));
        // The flag is removed from the imported row after it has been copied and validated, before
        // the base mapping at the end runs.
        RemoveField(aMasterFile, "CapitaliseFlag", false);
      }

      // This runs after every field above has been set, so the base class sees the fully mapped
      // entity.
      base.MapToRelatedEntity(aMasterFile, aRelationEntity);
    }
  }
}
