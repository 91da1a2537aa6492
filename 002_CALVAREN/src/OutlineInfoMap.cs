/*
 * Maps a course event's "Information" records onto outline information entities. Rows are matched
 * by client, the fixed attribute id "IG", the record's Type and the parent id as dim_value.
 * MapToRelatedEntity writes the same Type, parent id and "IG" before calling the base mapping, so
 * a stored row matches its filter.
 */
using System;
using Agresso.Interface.HRMS.Training;
using CALVAREN.Definition.Structures;
using Agresso.Meta;

sealed class OutlineInfoMap : RelatedEntitySyncBase<ICourseEvent, OutlineInfoEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "Information";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client).And()
            .AppendExpression("attribute_id", TempTableOperator.Equals, "IG").And()
            .AppendExpression("type", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("Type")).And()
            .AppendExpression("dim_value", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id);
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, OutlineInfoEntity relatedEntity)
    {
        relatedEntity.DimValue = relatedMasterFile.ParentMasterFile.Id;
        relatedEntity.Type = relatedMasterFile.GetFieldValue<string>("Type");
        relatedEntity.AttributeId = "IG";
        // Each mapping sets the sequence number to 0, whatever value it held before.
        relatedEntity.SequenceNo = 0;

        base.MapToRelatedEntity(relatedMasterFile, relatedEntity);

    }
}
