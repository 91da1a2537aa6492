/*
 * Keeps imported "_Relation" lines in step with the stored relation-value rows of a position and
 * of a product article. Each class filters stored rows on client, owner id and relation attribute,
 * then picks the row at the incoming LineNo so the n-th imported line pairs with the n-th stored
 * row in a fixed sort order. Owner and attribute are stamped onto the entity before the base
 * mapping copies the remaining fields.
 */
using Agresso.Interface.HRMS.Personnel;
using Agresso.Interface.HRMS.Position;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

#region Posrel

internal sealed class EmploymentRelValueRelation : RelatedEntitySyncBase<IPosition, EmploymentRelValueEntity>
{
    [SpecialName]
    protected override string GetRelatedMasterFileName()
    {
        return "_Relation";
    }

    protected override void MapToRelatedEntity(
        IRelatedMasterFile relatedMasterFile,
        EmploymentRelValueEntity entity
    )
    {
        ((EmploymentRelValueEntityBase)entity).PostId =
            relatedMasterFile.ParentMasterFile.Id;
        ((EmploymentRelValueEntityBase)entity).RelAttrId =
            relatedMasterFile.GetFieldValue<string>("RelAttrId");
        // LineNo only selects a stored row by index in RetrieveEntityFromDataCarrier, so it is
        // dropped before the base mapping copies fields onto the entity.
        RemoveField(relatedMasterFile, "LineNo", false);

        // A missing Percentage defaults to 100, and a missing Value1 to 0, only while
        // SuppressSetModified is set; otherwise the entity is left as it is.
        if (!relatedMasterFile.FieldExists("Percentage", true))
        {
            if (SuppressSetModified)
            {
                ((EmploymentRelValueEntityBase)entity).Percentage = 100;
            }
        }

        if (!relatedMasterFile.FieldExists("Value1", true))
        {
            if (SuppressSetModified)
            {
                ((EmploymentRelValueEntityBase)entity).Value1 = 0d;
            }
        }

        base.MapToRelatedEntity(relatedMasterFile, entity);

        // Runs after the base mapping so entity.DateTo holds the imported value; if the use-case
        // entity is not a PositionEntity, pos is null, the lifted comparison is false and no error
        // is added.
        var pos = GetUseCaseEntity() as PositionEntity;

        if (pos?.DateTo < entity.DateTo)
        {
            GetServiceContext().AddError("Position id:" + entity.PostId + " Has relations with a date to greater than the position itself.");
        }
    }

    /// <summary>
    /// The filter's FilterExpression also serves as the cache key in RetrieveEntityFromDataCarrier.
    /// </summary>
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile masterFile)
    {
        TempTableQuery tempTableQuery = new TempTableQuery();
        TempTableQuery byClient = tempTableQuery.AppendExpression("client", TempTableOperator.Equals,
            GetServiceContext().Client);
        TempTableQuery byClientAnd = byClient.And();
        TempTableQuery byPost = byClientAnd.AppendExpression("post_id", TempTableOperator.Equals,
            masterFile.ParentMasterFile.Id);
        TempTableQuery byPostAnd = byPost.And();
        TempTableQuery byAttribute = byPostAnd.AppendExpression("rel_attr_id", TempTableOperator.Equals,
            masterFile.GetFieldValue<string>("RelAttrId"));
        return byAttribute;
    }

    protected override void BeforeEntityAction(
        EmploymentRelValueEntity entity
    )
    {
    }

    /// <summary>
    /// An edit becomes a delete plus an insert of a copy: the primary key on aprposrelvalue is
    /// switched off so the copy may share the old key while both rows exist, then restored before
    /// the copy is marked as added.
    /// </summary>
    protected override void EditedEntityAction(EmploymentRelValueEntity entity)
    {
        GetDataCarrier().PrimaryKeyOff("aprposrelvalue");
        var row = CreateRowAndRetrieveAsEntity();
        row.Copy(entity);
        entity.Delete();
        GetDataCarrier().PrimaryKeyOn("aprposrelvalue");
        row.AcceptChanges();
        row.Attach();
        row.SetAdded();
    }

    protected override EmploymentRelValueEntity RetrieveEntityFromDataCarrier(
        IRelatedMasterFile masterFile,
        TempTableQuery query
    )
    {
        // Rows for one filter are selected once and kept in relatedEntitiesByName, so later lines
        // with the same position and attribute index into the same list.
        if (!relatedEntitiesByName.ContainsKey(query.FilterExpression))
        {
            relatedEntitiesByName.Add(
                query.FilterExpression,
                GetDataCarrier()
                    .SelectEntities<EmploymentRelValueEntity>(query, false)
                    .OrderBy(a => a.DateFrom)
                    .ThenBy(a => a.RelValue)
                    .ToList()
            );
        }

        // LineNo is a zero-based index into the list sorted by DateFrom then RelValue; with two
        // stored rows, LineNo 0 and 1 return them and LineNo 2 returns null.
        var itemNo = masterFile.GetFieldValue<int>("LineNo");
        return relatedEntitiesByName[query.FilterExpression].Count > itemNo
            ? relatedEntitiesByName[query.FilterExpression][itemNo]
            : null;
    }
}

#endregion

#region Artvalues

/// <summary>
/// The owner id comes from ProductArticleImporter.GetCurrentArticleId() rather than the parent
/// master file, so mapping and filtering depend on the importer's current article.
/// </summary>
internal sealed class ArticleRelValueRelation
    : RelatedEntitySyncBase<IProductMasterfile, ArticleRelValueEntity>
{
    [SpecialName]
    protected override string GetRelatedMasterFileName()
    {
        return "_Relation";
    }

    protected override void MapToRelatedEntity(
        IRelatedMasterFile relatedMasterFile,
        ArticleRelValueEntity entity
    )
    {
        ((ArticleRelValueEntityBase)entity).ArticleId =
            ProductArticleImporter.GetCurrentArticleId();
        ((ArticleRelValueEntityBase)entity).RelAttrId =
            relatedMasterFile.GetFieldValue<string>("RelAttrId");

        RemoveField(relatedMasterFile, "LineNo", false);

        base.MapToRelatedEntity(relatedMasterFile, entity);
    }

    protected override void BeforeEntityAction(
        ArticleRelValueEntity entity
    )
    {
    }


    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile masterFile)
    {
        TempTableQuery tempTableQuery = new TempTableQuery();
        TempTableQuery byClient = tempTableQuery.AppendExpression("client", TempTableOperator.Equals,
            GetServiceContext().Client);
        TempTableQuery byClientAnd = byClient.And();
        TempTableQuery byArticle = byClientAnd.AppendExpression("article_id", TempTableOperator.Equals,
            ProductArticleImporter.GetCurrentArticleId());
        TempTableQuery byArticleAnd = byArticle.And();
        TempTableQuery byAttribute = byArticleAnd.AppendExpression("rel_attr_id", TempTableOperator.Equals,
            masterFile.GetFieldValue<string>("RelAttrId"));
        return byAttribute;
    }
    
    protected override ArticleRelValueEntity RetrieveEntityFromDataCarrier(
        IRelatedMasterFile masterFile,
        TempTableQuery query
    )
    {
        // Unlike the position relation, rows are selected again on every call and sorted only by
        // RelValue; an index past the end gives null.
        var entities = GetDataCarrier()
            .SelectEntities<ArticleRelValueEntity>(query, false)
            .OrderBy(a => a.RelValue).ToList();
        var itemNo = masterFile.GetFieldValue<int>("LineNo");

        return entities.Count > itemNo ? entities[itemNo] : null;
    }
}

#endregion
