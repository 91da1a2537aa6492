/*
 * Maps a related master file onto an outline-information entity that belongs to its parent course,
 * and builds the filter used to find an existing row for it. Both the mapping and the filter use
 * the parent's id as dim value and the same attribute id literal.
 */
using System;
using Agresso.Interface.HRMS.Training;

internal sealed class CourseOutlineInfoMapper : RelatedEntitySyncBase<Agresso.Interface.HRMS.Training.ICourse, Agresso.Interface.HRMS.Training.OutlineInfoEntity>
{
  protected override void MapToRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile masterFile, OutlineInfoEntity relatedEntity)
  {
    relatedEntity.DimValue = masterFile.ParentMasterFile.Id;
    // Keep this attribute id equal to the one in GetFilterQuery, or rows written here will not
    // match the filter.
    relatedEntity.AttributeId = "IA";
    relatedEntity.SequenceNo = 0;
    base.MapToRelatedEntity(masterFile, relatedEntity);
  }
  
  protected override string GetRelatedMasterFileName()
  {
    return "Information";
  }

  protected override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IRelatedMasterFile masterFile)
  {
    Agresso.Meta.TempTableQuery tempTableQuery = new Agresso.Meta.TempTableQuery();
    return tempTableQuery
      .AppendExpression("client", Agresso.Meta.TempTableOperator.Equals, GetServiceContext().Client)
      .And()
      .AppendExpression("attribute_id",Agresso.Meta.TempTableOperator.Equals,"IA")
      .And()
      .AppendExpression("type", Agresso.Meta.TempTableOperator.Equals, masterFile.GetFieldValue<String>("Type"))
      .And()
      .AppendExpression("dim_value", Agresso.Meta.TempTableOperator.Equals, masterFile.ParentMasterFile.Id);
  }
}
