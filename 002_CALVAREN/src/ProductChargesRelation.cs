/*
 * Syncs a product's "Charges" related master file onto ProductChargesEntity rows. The filter finds
 * the existing row by client, current article and charge code. The mapping validates and sets the
 * charge code, then lets the base mapping fill the remaining fields.
 */
using Agresso.Interface.CoreServices;
using Agresso.Interface.ProcurementAndSales.Logistics;
using Agresso.Meta.Reference;
using Agresso.ServerExtension;
using Agresso.Vocabulary;
using CALVAREN.Definition.Localization;
using CALVAREN.Definition.Structures;
using CALVAREN.DataConvert;

/// <summary>
/// This class is used to map field value to entity of object.
/// </summary>
internal sealed class ProductChargesRelation : RelatedEntitySyncBase<Agresso.Interface.ProcurementAndSales.Product.IProductMasterfile, ProductChargesEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "Charges";
    }

    protected override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
        // The charge code is the only filter value taken from the related record, so each charge
        // code of an article addresses its own row.
        return new Agresso.Meta.TempTableQuery()
            .AppendExpression("client", Agresso.Meta.TempTableOperator.Equal, base.GetServiceContext().Client)
            .And().AppendExpression("article_id", Agresso.Meta.TempTableOperator.Equal, ProductArticleImporter.GetCurrentArticleId())
            .And().AppendExpression("charge_code", Agresso.Meta.TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("ChargeCode"));
    }

    /// <summary>
    /// No extra work is done before the entity action.
    /// </summary>
    protected override void BeforeEntityAction(ProductChargesEntity entity)
    {
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ProductChargesEntity entity)
    {
        // Runs before ChargeCode is assigned, so a changed or new charge code is validated before
        // the base mapping.
        SetAndValidateIfValueIsDifferent(entity,relatedMasterFile, "ChargeCode", "charge_code");
        entity.ChargeCode = relatedMasterFile.GetFieldValue<string>("ChargeCode");
        // The base mapping runs last, after the charge code has been validated and assigned.
        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
}
