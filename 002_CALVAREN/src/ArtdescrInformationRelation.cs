/*
 * Syncs a product's "Information" related master file onto ArtdescrEntity rows. GetFilterQuery
 * finds the existing row by client, current article, language, text type and line number.
 * MapToRelatedEntity writes the last three of those key fields onto the entity before handing off
 * to the base mapping.
 */
using System.Data;
using Agresso.Interface.CommitmentAccounting;
using Agresso.Interface.CoreServices;
using Agresso.Interface.ProcurementAndSales.Logistics;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta.Reference;
using Agresso.ServerExtension;
using Agresso.Vocabulary;
using CALVAREN.Definition.Localization;
using CALVAREN.Definition.Structures;
using CALVAREN.DataConvert;

/// <summary>
/// This class is used to map field value to entity of object.
/// </summary>
internal sealed class ArtdescrInformationRelation : RelatedEntitySyncBase<IProductMasterfile, ArtdescrEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        // This name selects which related master file of the product record this relation handles.
        return "Information";
    }

    protected override Agresso.Meta.TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        // The last three filter values are read from the same record fields that
        // MapToRelatedEntity copies onto the entity, so the lookup and the mapped row agree on
        // language, text type and line number.
        return new Agresso.Meta.TempTableQuery()
                .AppendExpression("client", Agresso.Meta.TempTableOperator.Equal, base.GetServiceContext().Client)
                .And().AppendExpression("article_id", Agresso.Meta.TempTableOperator.Equal, ProductArticleImporter.GetCurrentArticleId())
                .And().AppendExpression("language", Agresso.Meta.TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("Language"))
                .And().AppendExpression("text_type", Agresso.Meta.TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("TextType"))
                .And().AppendExpression("line_no", Agresso.Meta.TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("LineNo"));
    }

    protected override void BeforeEntityAction(ArtdescrEntity entity)
    {
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ArtdescrEntity entity)
    {
        GetTableHandler().PrimaryKeyOff("algartdescr");
        // "Information" category involves language too, so we need to specify in following 3 lines.
        entity.LineNo = relatedMasterFile.GetFieldValue<int>("LineNo");
        // The original_line_no column gets the same number as LineNo, e.g. LineNo 3 also stores 3
        // there.
        entity.SetInt("original_line_no", entity.LineNo);
        entity.Language = relatedMasterFile.GetFieldValue<string>("Language");
        entity.TextType = relatedMasterFile.GetFieldValue<string>("TextType");
        // The key fields are written only between PrimaryKeyOff and PrimaryKeyOn for algartdescr,
        // and the key setting is switched back on before the base mapping runs.
        GetTableHandler().PrimaryKeyOn("algartdescr");

        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
}
