/*
 * Imports training requirements from master files into TrainingReqEntity rows. Each row is
 * identified by client, resource id, relation attribute id and relation value. The select query
 * and the filter query both use this four-part key. MapToEntity sets the three master-file key
 * fields plus AttributeId after the base mapping, then finishes with MapEntityFromMasterFile. The
 * importer reports itself as not enabled by default.
 */
using System.CodeDom.Compiler;

internal sealed class TrainingReqMapping : MasterFileImporter<Agresso.Interface.HRMS.Training.ITrainingReq, Agresso.Interface.HRMS.Training.TrainingReqEntity>
{
    /// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected override bool IsEnabledByDefault()
    {
        return false;
    }
    /// <summary>
    /// Gets the select query.
    /// </summary>
    /// <returns>EntityQuery.</returns>
    protected internal override Agresso.Foundation.EntityQuery GetSelectQuery()
    {
        Agresso.Foundation.EntityQuery  selectQuery = new Agresso.Foundation.EntityQuery (typeof(Agresso.Interface.HRMS.Training.TrainingReqEntity));
        selectQuery.AddFilter("client", GetClient());
        // Each key column takes its own id filter, named by its master-file field. A lookup
        // therefore matches only when the client and all three values agree.
        selectQuery.AddFilter("resource_id", Agresso.Foundation.BinOpType.EqualTo, GetIdFilter("ResourceId"));
        selectQuery.AddFilter("rel_attr_id", Agresso.Foundation.BinOpType.EqualTo, GetIdFilter("RelAttrId"));
        selectQuery.AddFilter("rel_value", Agresso.Foundation.BinOpType.EqualTo, GetIdFilter("RelValue"));
        return selectQuery;
    }

    /// <summary>
    /// Gets the context-sensitive query.
    /// </summary>
    protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
        Agresso.Meta.TempTableQuery  query = new Agresso.Meta.TempTableQuery ();
        // The trailing And is needed because the next statement appends the remaining key
        // expressions directly to this query.
        query = query.AppendExpression("client", Agresso.Meta.TempTableOperator.EqualTo, GetServiceContext().Client).And();
        // Values are read as strings from the same master-file fields whose names feed the id
        // filters in GetSelectQuery.
        query = query.AppendExpression("resource_id", Agresso.Meta.TempTableOperator.EqualTo, masterFile.GetFieldValue<string>("ResourceId")).And().AppendExpression("rel_attr_id", Agresso.Meta.TempTableOperator.EqualTo, masterFile.GetFieldValue<string>("RelAttrId")).And().AppendExpression("rel_value", Agresso.Meta.TempTableOperator.EqualTo, masterFile.GetFieldValue<string>("RelValue"));
        return query;
    }
    /// <summary>
    /// Maps to entity.
    /// </summary>
    protected internal override void MapToEntity(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.HRMS.Training.TrainingReqEntity entity)
    {
     	base.MapToEntity(masterFile, entity);
        // Key fields use the same column names as both queries, so a mapped entity is found again
        // by the same key on a later import.
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ResourceId", "resource_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "RelAttrId", "rel_attr_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "RelValue", "rel_value");
        // AttributeId is mapped like the keys but is not part of either query, so a change in it
        // updates the existing row rather than selecting a different one.
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId", "attribute_id");
		MapEntityFromMasterFile(entity, masterFile);
    }
}
