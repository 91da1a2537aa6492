using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.WorkSchedule;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.WorkSchedule
{
    /// <summary>
    /// Maps incoming work-schedule master files onto a single header entity and keeps every stored
    /// version of that schedule in step with it.
    /// </summary>
    internal sealed class WorkScheduleService: BaseMasterFileService<IWorkSchedule, WorkScheduleHeaderEntity>
    {
        internal WorkScheduleService(CalvarenServiceContext ctx) : base(ctx) { }

       protected override string AutoNumberEntityTable => "ahsworkschedule";
       protected override string AutoNumberField => "work_schedule";
       
       private WorkScheduleDetailService CreateWorkScheduleDetailService() => new WorkScheduleDetailService(Ctx, CalvarenDataCarrier);
       protected internal override FlexiFieldService<IWorkSchedule, WorkScheduleHeaderEntity> FlexiFieldService => new FlexiFieldService<IWorkSchedule, WorkScheduleHeaderEntity>(Ctx, CalvarenDataCarrier);

       // This method checks for autonumbering on the specified masterfile and entity.
       protected internal override bool BeforeStartParsing()
       {
          // Records with automatic numbering are refused before any parsing starts; the error is
          // added to the context and false stops the run.
          if (HasAutoNumbering)
          {
             Ctx.AddError(new Exception("Cannot use CALVAREN with autonumber in this Masterfile"));
             return false;
          }

          return base.BeforeStartParsing();
       }

       protected internal override IRow RetrieveEntity(IMasterFile dataObject)
       {
          // Reset on every lookup so a flag left over from the previous record cannot leak into
          // this one.
          RowAdded = false;
          TempTableQuery filterQuery = GetFilterQuery(dataObject);

          WorkScheduleHeaderEntity entity = CalvarenDataCarrier.SelectOne<WorkScheduleHeaderEntity>(filterQuery, throwOnEmptySet: false);

          //We need to check for this specific case, because the workschedule tables are not using a header table in the database, and information specified on the masterfile
          //are stored on the detail instead. If we are trying to update something and the workSchedule doesn't exists on the WorkScheduleHeaders table, 
          //Check the details table to see if there is any valid detail and fill the entity using that info.
          var entities = CalvarenDataCarrier.SelectEntities<WorkScheduleEntity>("work_schedule = '" + EscapeLiteral(dataObject.Id) + "'");
          // The fallback header is built only for an Update when versions of the schedule exist.
          // An Insert, or an Update with no versions, returns the null entity unchanged.
          if (entity == null && dataObject.Operation == Common.Operation.Update && entities.Any())
          {
             // Only the first version supplies the header values; all versions are expected to
             // share description, status and part-time flag.
             var workScheduleEntity = entities.First();
             entity = CalvarenDataCarrier.Create<WorkScheduleHeaderEntity>();
          
             entity.Client = Ctx.Client;
             entity.WorkSchedule = workScheduleEntity.WorkSchedule;
             entity.Description = workScheduleEntity.Description;
             entity.Status = workScheduleEntity.Status;
             entity.PartTimePercentage = workScheduleEntity.PartTimePercentage;
             CalvarenDataCarrier.Attach(entity);
             // AcceptChanges marks the rebuilt header as unchanged, so only fields changed later
             // by mapping count as modifications.
             entity.AcceptChanges();
          }
          
          return entity;
       }
       protected internal override void CallCustomRelationServices(IMasterFile dataObject, WorkScheduleHeaderEntity entity)
       {
          CreateWorkScheduleDetailService().SetRelations(dataObject, entity);
       }

       protected internal override EntityQuery GetSelectQuery()
       {
          EntityQuery query = new EntityQuery(typeof(WorkScheduleEntity));
          query.AddFilter("client", Client);
          // The select runs against the version entity rather than the header, because the
          // schedule data itself lives on the versions.
          query.AddFilter("work_schedule", BinOpType.Eq, GetIdFilter());
          return query;
       }

       protected internal override TempTableQuery GetFilterQuery(IMasterFile dataObject)
       {
          TempTableQuery query = new TempTableQuery();
          return query.AppendExpression("client", TempTableOperator.Eq, Client).And().AppendExpression("work_schedule", TempTableOperator.Eq, dataObject.Id);
       }

       protected internal override void MapToEntity(IMasterFile masterFile, WorkScheduleHeaderEntity entity)
       {
          // The versions are read before mapping, so the loop below updates what is stored now,
          // not what mapping produces.
          var workScheduleDetailVersions = CalvarenDataCarrier.SelectEntities<WorkScheduleEntity>("work_schedule = '" + EscapeLiteral(masterFile.Id) + "'");
          MapEntityFromMasterFile(entity, masterFile);

          if (RowModified)
          {
             if (!RowAdded)
             {
                // Only existing rows are forced modified; a newly added header is saved through
                // the normal insert path.
                entity.SetModified();
                //We need to sync the part and parttimepercent option. We don't need to update the WorkscheduleHeader rows because the method will update them all,
                //the header only gets 1 row.
                
                foreach (var detailVersion in workScheduleDetailVersions)
                {
                   // Every version gets the same three values so they stay identical to the
                   // header. Skipping one would let the first-version fallback above read stale
                   // data.
                   detailVersion.PartTimePercentage = masterFile.GetFieldValue<bool>("PartTimePercentage");
                   detailVersion.Description = masterFile.GetFieldValue<string>("Description");
                   detailVersion.Status = masterFile.GetFieldValue<string>("Status");
                   detailVersion.SetModified();
                }
             }
          }

       }

       /// <summary>
       /// Doubling single quotes keeps an id such as O'Neil inside the filter literal. A null value
       /// gives null.
       /// </summary>
       private static string EscapeLiteral(object value) => Convert.ToString(value)?.Replace("'", "''");
    }
}
