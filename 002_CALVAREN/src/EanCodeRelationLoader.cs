/*
 * Synchronises the EAN code rows of a product masterfile. GetFilterQuery finds an existing row by
 * client, the article id currently held by ProductArticleImporter, AparId and Ean.
 * MapToRelatedEntity copies Ean and AparId onto the entity and then passes the rest to the base
 * mapping. A missing AparId or Ean becomes an empty string in both methods, so the filter and the
 * mapped entity agree.
 */
using Agresso.Interface.ProcurementAndSales.Logistics;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

#nullable enable

/// <summary>
/// Override of class RelatedEntitySyncBase
/// </summary>
internal sealed class EanCodeRelationLoader : RelatedEntitySyncBase<IProductMasterfile, EanCodesEntity>
{
    #region Abstract implementation

    /// <inheritdoc />
    protected override string GetRelatedMasterFileName() => "Ean";

    /// <inheritdoc />
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        => new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
            .And()
            .AppendExpression("article_id", TempTableOperator.Equal, ProductArticleImporter.GetCurrentArticleId())
            .And()
            .AppendExpression("apar_id", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty)
            .And()
            .AppendExpression("ean", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("Ean") ?? string.Empty);

    /// <inheritdoc />
    protected override void BeforeEntityAction(EanCodesEntity entity)
    {
    }

    /// <inheritdoc />
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, EanCodesEntity entity)
    {
        // Ean and AparId are the same values the filter query matches on. They are written only
        // while the primary key of algeancodes is switched off, and the key is switched back on
        // before the base mapping runs.
        GetDataCarrier().PrimaryKeyOff("algeancodes");

        entity.Ean = relatedMasterFile.GetFieldValue<string>("Ean") ?? string.Empty;
        entity.AparId = relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty;

        GetDataCarrier().PrimaryKeyOn("algeancodes");

        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
    #endregion
}
