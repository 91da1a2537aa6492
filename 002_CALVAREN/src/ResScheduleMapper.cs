/*
 * Imports work-schedule master files into resource schedule entities by copying identifying
 * fields, turning time strings into integers and building the queries that find matching rows.
 * Before saving, it makes sure the use case output holds a header virtual entity. SelectByResource
 * separately loads all schedule rows of one resource into a caller's carrier.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Interface.HRMS.WorkSchedule;
using Agresso.Meta;
using CALVAREN.Definition.ProductProxy;
using CALVAREN.Definition.Structures;

internal sealed class ResScheduleMapper : MasterFileImporter<IResSchedule, ResScheduleEntity>
{
  internal void SelectByResource(String resourceId, DataCarrier carrier)
  {
    EntityQuery query = new EntityQuery(typeof(ResScheduleEntity));
    query.AddFilter("client", GetServiceContext().Client);
    query.AddFilter("resource_id", BinOpType.Equal, resourceId);
    GetUseCase().Select(GetServiceContext().Client, query, carrier);
  }

  protected internal override void MapToEntity(IMasterFile masterFile, ResScheduleEntity entity)
  {
    base.MapToEntity(masterFile, entity);

    this.SetAndValidateIfValueIsDifferent(entity, masterFile, "ResourceId", "resource_id");
    this.SetAndValidateIfValueIsDifferent(entity, masterFile, "PostId", "post_id");
    this.SetAndValidateIfValueIsDifferent(entity, masterFile, "TransDate", "trans_date");
    this.SetAndValidateIfValueIsDifferent(entity, masterFile, "WorkSchedule", "work_schedule");

    if (masterFile.FieldExists("TimeFrom", true))
    {
      int parsedInt;
      // Colons are stripped before parsing, so '08:30' becomes 830, and text that still fails to
      // parse leaves TimeFrom unchanged.
      if (int.TryParse(masterFile.GetFieldValue<String>("TimeFrom").Replace(":", ""), out parsedInt))
      {
        entity.TimeFrom = parsedInt;
      }
      // The field is removed whether or not it parsed, before the generic mapping below runs.
      RemoveField(masterFile, "TimeFrom", false);
    }

    if (masterFile.FieldExists("TimeTo", true))
    {
      int parsedInt;
      if (int.TryParse(masterFile.GetFieldValue<String>("TimeTo").Replace(":", ""), out parsedInt))
      {
        entity.TimeTo = parsedInt;
      }
      RemoveField(masterFile, "TimeTo", false);
    }
    
    // Runs after the explicit fields and removals, and SetBFlagsFromCheckBox is applied last.
    MapEntityFromMasterFile(entity, masterFile);
    entity.SetBFlagsFromCheckBox();
  }

  protected internal override EntityQuery GetSelectQuery()
  {
    EntityQuery query = new EntityQuery(typeof(ResScheduleEntity));
    query.AddFilter("client", this.GetClient());
    // Unlike GetFilterQuery, this query does not filter on trans date.
    query.AddFilter("resource_id", BinOpType.Equal, this.GetIdFilter("ResourceId"));
    query.AddFilter("post_id", BinOpType.Equal, this.GetIdFilter("PostId"));
    query.AddFilter("work_schedule", BinOpType.Equal, this.GetIdFilter("WorkSchedule"));
    return query;
  }
  
  protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile masterFile)
  {
    Agresso.Meta.TempTableQuery query = new Agresso.Meta.TempTableQuery();

    String postId = masterFile.GetFieldValue<String>("PostId");
    // A null post id or work schedule is compared as an empty string in the filter.
    if (postId == null)
    {
      postId = String.Empty;
    }

    return query
      .AppendExpression("client", Agresso.Meta.TempTableOperator.Equals, this.GetServiceContext().Client)
      .And()
      .AppendExpression("resource_id", Agresso.Meta.TempTableOperator.Equals, masterFile.GetFieldValue<String>("ResourceId"))
      .And()
      .AppendExpression("post_id", Agresso.Meta.TempTableOperator.Equals, postId)
      .And()
      .AppendExpression("trans_date", Agresso.Meta.TempTableOperator.Equals, masterFile.GetFieldValue<DateTime>("TransDate"))
      .And()
      .AppendExpression("work_schedule", Agresso.Meta.TempTableOperator.Equals, masterFile.GetFieldValue<String>("WorkSchedule") ?? String.Empty);
  }

  protected internal override bool BeforeSave()
  {
    // The header is added before the base save runs.
    AddDatesForResource();
    return base.BeforeSave();
  }

  private void AddDatesForResource()
  {
    // Only one header is created per output: if any already exists, nothing is added.
    if (GetUseCaseOutput().GetEntities<ResScheduleHeaderVirtualEntity>().Any())
      return;

    RowBase row = (ResScheduleHeaderVirtualEntity) GetUseCaseOutput().Create(typeof (ResScheduleHeaderVirtualEntity));
    // The new row is accepted, attached and then explicitly marked as added, so the save treats it
    // as a new row.
    row.AcceptChanges();
    row.Attach();
    row.SetAdded();
  }

}
