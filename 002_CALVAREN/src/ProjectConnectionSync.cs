using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using Agresso.ActFramework;
using Agresso.BasePCBProject.Tracks.Src;
using Agresso.BaseUserEvent;
using Agresso.Interface.ApplicationServices;
using Agresso.Interface.CommunicationFramework;
using Agresso.Interface.CommunicationFramework.Contracts.Message20;
using Agresso.Interface.Communications.SaveRequest;
using Agresso.Interface.Communications.SaveResponse;
using Agresso.Interface.Core;
using Agresso.Interface.Core.BusinessClasses;
using Agresso.Interface.Core.Services;
using Agresso.Interface.Core.User;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using Agresso.Server.Library.LogMessageHandling.Logger;
using Agresso.Server.Library.Utilities;
using Agresso.Server.Library.Utilities.Banking;
using Agresso.Utility;
using CALVAREN.Common;
using CALVAREN.Definition.Entity;
using CALVAREN.Definition.Structures;
using CALVAREN.Driver.Definition;

/// <summary>
/// Class that is used for mapping the related master file 'Connection' to project connections.
/// </summary>
internal sealed class ProjectConnectionSync : RelatedEntitySyncBase<IProject, ConnectEntity>
{

	/// <summary>
	/// The name of the file reference or table function containing the business logic data (only names of non-supressed masterfiles must be used, e.g. viewTemplate names cannot be used).
	/// </summary>
	protected override string GetRelatedMasterFileName()
	{
		return "Connection";
	}
	
	/// <summary>
	/// Gets temporary table query specifying related master file classes records. (If both client and company are specified for some tables they can refer to different clients.)
	/// </summary>
	/// <param name="relatedMasterFile">The related master file.</param>

	/// <returns>A <see cref="TempTableQuery"/> reference which specifies related master file classes records.</returns>
	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		TempTableQuery query = new TempTableQuery()
			.AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
			.And()
			.AppendExpression("project", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id);
			
		// Each optional field narrows the match only when the import row carries it, so a row
		// without Activity matches connections for any activity on the project.
		if (relatedMasterFile.FieldExists("Activity", true))
		{
			query.And()
			    .AppendExpression("activity", TempTableOperator.Equal, ((IMasterFileBase)relatedMasterFile).GetFieldValue<string>("Activity"));
		}
		if (relatedMasterFile.FieldExists("WorkOrder", true))
		{
			query.And()
			    .AppendExpression("work_order", TempTableOperator.Equal, ((IMasterFileBase)relatedMasterFile).GetFieldValue<string>("WorkOrder"));
		}
		if (relatedMasterFile.FieldExists("AttributeId", true))
		{
			query.And()
				.AppendExpression("attribute_id", TempTableOperator.Equal, ((IMasterFileBase)relatedMasterFile).GetFieldValue<string>("AttributeId"));
		}
		if (relatedMasterFile.FieldExists("DimValue", true))
		{
			query.And()
				.AppendExpression("dim_value", TempTableOperator.Equal, ((IMasterFileBase)relatedMasterFile).GetFieldValue<string>("DimValue"));
		}

        return query;
	}
	
	/// <summary>
	/// Maps entity members to master file fields.
	/// </summary>
	/// <param name="masterFile">The <see cref="IRelatedMasterFile" /> that contains the data.</param>

	/// <param name="entity">The <typeparamref name="TBusinessRelatedEntity" /> data carrier.</param>
	protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, ConnectEntity entity)
	{
	    // Read once here; the work order and activity checks below look only at this parent
	    // project's own detail rows.
	    var projectEntity = entity.Parent<ProjectEntity>();

        entity.Project = masterFile.ParentMasterFile.Id;

		// An empty work order skips the lookup and is still assigned, so a connection can be
		// stored without a work order.
		if (masterFile.FieldExists("WorkOrder", true))
		{
			var workOrderMatch = new WorkOrderMatch();
			workOrderMatch.workOrder = ((IMasterFileBase)masterFile).GetFieldValue<string>("WorkOrder");
        
            //--- Validate the incoming Workorder
            if (!string.IsNullOrEmpty(workOrderMatch.workOrder) && 
                !projectEntity.Details<WorkOrderEntity>().Any(workOrderMatch.MatchesWorkOrder))
            {
                // Returning here leaves the entity partly mapped: the project is set but nothing
                // from later fields is, and base mapping never runs for this row.
                GetServiceContext().AddError("Project " + entity.Project + " has a invalid connection with workorder: " + workOrderMatch.workOrder);
                return;
            }
            
            // Assigned only after the check passes, so the entity never holds a work order unknown
            // to the project.
            entity.WorkOrder = workOrderMatch.workOrder;
			this.ValidateField(entity, masterFile, "work_order", masterFile.GetFieldDisplayName("WorkOrder"));
		}
		
		// Same rule as work order: an empty value passes, a non-empty value must equal an activity
		// of this project exactly, case included.
		if (masterFile.FieldExists("Activity", true))
		{
            var activityMatch = new ActivityMatch();
			activityMatch.activity = ((IMasterFileBase)masterFile).GetFieldValue<string>("Activity");
			
			//--- Validate the incoming Activity
			if (!string.IsNullOrEmpty(activityMatch.activity) &&
			    !projectEntity.Details<ActivityEntity>().Any(activityMatch.MatchesActivity))
			{
			    // If the work order already failed, this line is never reached, so at most one
			    // error is reported per row.
			    GetServiceContext().AddError("Project " + entity.Project + " has a invalid connection with activity: " + activityMatch.activity);
                return;
			}
			
			entity.Activity = activityMatch.activity;
			this.ValidateField(entity, masterFile, "activity", masterFile.GetFieldDisplayName("Activity"));
		}
				
		if (masterFile.FieldExists("AttributeId", true))
		{
			entity.AttributeId = ((IMasterFileBase)masterFile).GetFieldValue<string>("AttributeId");
			this.ValidateField(entity, masterFile, "attribute_id", masterFile.GetFieldDisplayName("AttributeId"));
		}
		
		if (masterFile.FieldExists("DimValue", true))
		{
			entity.DimValue = ((IMasterFileBase)masterFile).GetFieldValue<string>("DimValue");
			this.ValidateField(entity, masterFile, "dim_value", masterFile.GetFieldDisplayName("DimValue"));
	    }

    	// Must be done after activity and workorder have been mapped
        base.MapToRelatedEntity(masterFile, entity);
	}
	
	/// <summary>
	/// Skips base validation whenever ValueChanged is set on this instance; the check is on the
	/// sync object, not on the entity passed in.
	/// </summary>
	protected override void BeforeEntityAction(ConnectEntity entity)
	{
		//--- We don't want to validate new connections made when saving project header.
		if (this.ValueChanged) return;
		base.BeforeEntityAction(entity);
	}

	/// <summary>
	/// Holds the value being searched for so a method group can serve as the Any predicate; string
	/// equality here is ordinal and case-sensitive.
	/// </summary>
	private sealed class WorkOrderMatch
	{
		public string workOrder;

		internal bool MatchesWorkOrder(WorkOrderEntity workOrderEntity)
		{
			return workOrderEntity.WorkOrder == workOrder;
		}
	}

	private sealed class ActivityMatch
	{
		public string activity;

		internal bool MatchesActivity(ActivityEntity activityEntity)
		{
			return activityEntity.Activity == activity;
		}
	}
}
