/*
 * Supplies the "Invoice" related-entity mapping for projects: rows are filtered by the current
 * client and by dim_value equal to the parent master file's Id, and each mapped entity gets that
 * same Id as its DimValue.
 */
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using Filter = Agresso.Meta.TempTableQuery;

internal sealed class InvoiceRelatedEntityMapper : RelatedEntityMapper<IProject, InvinfoEntity>
{
    protected override string GetEntityTypeName
    {
        get { return "Invoice"; }
    }

    /// <summary>
    ///     Filter on client and dim_value which is the projectId
    /// </summary>
    protected override Filter GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        return new Filter()
            .AppendExpression("client", TempTableOperator.Equals, GetContext().Client).And()
            .AppendExpression("dim_value", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id);
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, InvinfoEntity entity)
    {
        // DimValue is set before the base mapping runs, so the entity carries the same project key
        // the filter query matches on.
        entity.DimValue = relatedMasterFile.ParentMasterFile.Id;
        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
}
