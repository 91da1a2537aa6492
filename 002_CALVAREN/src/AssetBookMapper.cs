/*
 * Maps a related Book master file of an asset onto an AssetBookEntity row. GetFilterQuery finds
 * the existing row by client, asset id and DeprBookId. MapToRelatedEntity copies key and attribute
 * values, then sets and validates fields whose values differ. It copies the optional dates and
 * settings that are present and hands over to the base mapping last. Any difference sets
 * ValueChanged unless SuppressSetModified is set.
 */
using System;
using Agresso.Interface.Financials.Asset.Asset;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Exceptions;

internal sealed class AssetBookMapper : RelatedEntitySyncBase<IAsset,AssetBookEntity>
{
    /// <summary>
    /// Operator passed to every AppendExpression call in GetFilterQuery.
    /// </summary>
    private const TempTableOperator EqualOperator = (TempTableOperator) 5;

    protected override string GetRelatedMasterFileName()
    {
        return "Book";
    }
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        // The three expressions are joined with And, so a row matches only with this client, the
        // parent's Id as asset_id and the related file's DeprBookId as depr_book_id.
        return new TempTableQuery().AppendExpression("client", EqualOperator, (object) GetServiceContext().Client).And().AppendExpression("asset_id", EqualOperator, (object) relatedMasterFile.ParentMasterFile.Id).And().AppendExpression("depr_book_id", EqualOperator, (object) ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("DeprBookId"));
    }
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, AssetBookEntity entity)
    {
        // The asset id comes from the parent master file, not from the Book file, and DeprBookId
        // is validated right after it is set.
        entity.AssetId = relatedMasterFile.ParentMasterFile.Id;
        entity.DeprBookId = ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("DeprBookId");
        this.ValidateField((EntityBase) entity, relatedMasterFile, "depr_book_id", relatedMasterFile.GetFieldDisplayName("DeprBookId"));
        // The attribute ids are read from the use-case entity row, not from the related Book file.
        entity.AssetAttributeId = ((RowBase) this.GetUseCaseEntity()).GetString("at_attr_id");
        entity.Att1Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_1_id");
        entity.Att2Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_2_id");
        entity.Att3Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_3_id");
        entity.Att4Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_4_id");
        entity.Att5Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_5_id");
        entity.Att6Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_6_id");
        entity.Att7Id = ((RowBase) this.GetUseCaseEntity()).GetString("att_7_id");
        // The non-short-circuit | makes every SetAndValidateIfValueIsDifferent call run. With ||
        // the calls after the first true result would be skipped, and their fields would not be
        // set or validated.
        bool flag = false | this.SetAndValidateIfValueIsDifferent((EntityBase) entity, relatedMasterFile, "PostSetupId", "post_setup_id") | this.SetAndValidateIfValueIsDifferent((EntityBase) entity, relatedMasterFile, "LifeTime", "lifetime") | this.SetAndValidateIfValueIsDifferent((EntityBase) entity, relatedMasterFile, "BaseAmount", "base_amount");
        // base_amount and currency each get a use-case validation straight after being set.
        this.UseCaseValidateField((EntityBase) entity, "base_amount");
        flag |= this.SetAndValidateIfValueIsDifferent((EntityBase) entity, relatedMasterFile, "Currency", "currency");
        this.UseCaseValidateField((EntityBase) entity, "currency");
        // & evaluates both sides. ValueChanged is only ever set to true here, never cleared, and
        // it stays untouched when SuppressSetModified is true.
        if (!this.SuppressSetModified & flag)
            this.ValueChanged = true;
        // All three dates are copied before any is validated, so each validation runs with every
        // present date already on the entity. A missing field leaves the entity's value unchanged.
        if (((IMasterFileBase) relatedMasterFile).FieldExists("CapDateFrom", true))
            entity.CapDateFrom = ((IMasterFileBase) relatedMasterFile).GetFieldValue<DateTime>("CapDateFrom");
        if (((IMasterFileBase) relatedMasterFile).FieldExists("DateFrom", true))
            entity.DateFrom = ((IMasterFileBase) relatedMasterFile).GetFieldValue<DateTime>("DateFrom");
        if (((IMasterFileBase) relatedMasterFile).FieldExists("DateTo", true))
            entity.DateTo = ((IMasterFileBase) relatedMasterFile).GetFieldValue<DateTime>("DateTo");
        if (((IMasterFileBase) relatedMasterFile).FieldExists("CapDateFrom", true))
            this.ValidateField((EntityBase) entity, relatedMasterFile, "cap_date_from", relatedMasterFile.GetFieldDisplayName("CapDateFrom"));
        if (((IMasterFileBase) relatedMasterFile).FieldExists("DateFrom", true))
            this.ValidateField((EntityBase) entity, relatedMasterFile, "date_from", relatedMasterFile.GetFieldDisplayName("DateFrom"));
        if (((IMasterFileBase) relatedMasterFile).FieldExists("DateTo", true))
            this.ValidateField((EntityBase) entity, relatedMasterFile, "date_to", relatedMasterFile.GetFieldDisplayName("DateTo"));
        if (((IMasterFileBase) relatedMasterFile).FieldExists("DeprMethod", true))
        {
            // Only the first three characters are kept, and a shorter value is kept whole. A null
            // value throws NullReferenceException.
            var deprMethod = ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("DeprMethod");
            // For example, LINEAR becomes LIN.
            entity.DeprMethod = deprMethod.Substring(0, Math.Min(3, deprMethod.Length));
            this.ValidateField((EntityBase) entity, relatedMasterFile, "depr_method", relatedMasterFile.GetFieldDisplayName("DeprMethod"));
        }
        if (((IMasterFileBase) relatedMasterFile).FieldExists("Frequency", true))
        {
            entity.Frequency = ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("Frequency");
            this.ValidateField((EntityBase) entity, relatedMasterFile, "frequency", relatedMasterFile.GetFieldDisplayName("Frequency"));
        }
        if (((IMasterFileBase) relatedMasterFile).FieldExists("DeprTableId", true))
        {
            entity.DeprTableId = ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("DeprTableId");
            this.ValidateField((EntityBase) entity, relatedMasterFile, "depr_table_id", relatedMasterFile.GetFieldDisplayName("DeprTableId"));
        }
        if (((IMasterFileBase) relatedMasterFile).FieldExists("LifeTime", true))
        {
            // LifeTime was already passed to SetAndValidateIfValueIsDifferent above. When the
            // field exists, it is assigned again here and validated under the key LifeTime.
            entity.LifeTime = ((IMasterFileBase) relatedMasterFile).GetFieldValue<int>("LifeTime");
            this.ValidateField((EntityBase) entity, relatedMasterFile, "LifeTime", relatedMasterFile.GetFieldDisplayName("LifeTime"));
        }
        if (((IMasterFileBase) relatedMasterFile).FieldExists("CapitaliseFlag", true))
        {
            entity.CapitaliseFlag = ((IMasterFileBase) relatedMasterFile).GetFieldValue<bool>("CapitaliseFlag");
            this.ValidateField((EntityBase) entity, relatedMasterFile, "capitaliseFlag", relatedMasterFile.GetFieldDisplayName("CapitaliseFlag"));
            // The field is removed only after its value is copied and validated, and before the
            // base mapping runs.
            this.RemoveField(relatedMasterFile, "CapitaliseFlag", false);
        }
        // The base mapping runs last, after every field above has been set.
        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
}
