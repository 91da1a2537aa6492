using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.WorkSchedule;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

#region Generated Code
/// <summary>
/// This class: is used to map data from XML Element to Agresso Type.
/// </summary> 

internal sealed class WorkScheduleHeaderParser : MasterFileImporter<IWorkSchedule, WorkScheduleHeaderEntity>
{
    #region Protected/Internal Methods (10)

	[System.Runtime.CompilerServices.SpecialName]
	protected override string GetEntityCollection()
	{
		return "ahsworkschedule";
	}
	[System.Runtime.CompilerServices.SpecialName]
	protected override string GetServiceName()
	{
		return "work_schedule";
	}
	/// <summary>
	/// Retrieve the service that sets the custom relations of the master file
	/// </summary>
	/// <returns></returns>
	private WorkScheduleCustomRelationServices GetWorkScheduleWorker()
	{
		return new WorkScheduleCustomRelationServices(GetServiceContext(), GetEntityServices());
	}
	/// <summary>
	///	Retrieve the CALVAREN worker that used for process the CALVAREN load (retrieve and save)
	/// </summary>
	/// <returns></returns>
	[System.Runtime.CompilerServices.SpecialName]
	protected internal override FlexiFieldManager<IWorkSchedule, WorkScheduleHeaderEntity> CreateEntityFactory()
	{
		return new FlexiFieldManager<IWorkSchedule, WorkScheduleHeaderEntity>(GetServiceContext(), GetEntityServices());
	}
	/// <summary>
	/// Logic before start parsing
	/// </summary>
	/// <returns></returns>
	protected internal override bool BeforeStartParsing()
	{
		// Autonumbered schedules are refused here, because rows are matched by the work schedule
		// id taken from the file, and a generated number cannot be matched.
		if (IsEnabledByDefault())
		{
			GetServiceContext().AddError(new Exception("Cannot use CALVAREN with autonumber in this Masterfile"));
			return false;
		}
		
		return base.BeforeStartParsing();
	}

	/// <summary>
	/// Retrieve the work schedule header. When an update finds no header but the schedule
	/// has periods, a header is built from the first period.
	/// </summary>
	/// <param name="masterFile">Masterfile to retrieve the entity for</param>
	/// <returns>The header entity, or null when none exists</returns>
	protected internal override IRow RetrieveEntity(IMasterFile masterFile)
	{
		// Reset on every retrieval, so a suppression left over from the previous masterfile does
		// not stop changes from reaching this one.
		SuppressSetModified = false;
		var filterQuery = GetFilterQuery(masterFile);
		var header = GetEntityServices().SelectOne<WorkScheduleHeaderEntity>(filterQuery, false);
		// The id is escaped before it goes into the raw filter, so a quote in the id cannot break
		// the SQL text.
		var periods = GetEntityServices().SelectEntities<WorkScheduleEntity>("work_schedule = '" + ToSqlLiteral(masterFile.Id) + "'");

		// A header is only rebuilt for an update of a schedule that already has periods; an
		// insert, or a schedule with no periods, still returns null.
		if (header == null
		    && masterFile.Operation.GetValueOrDefault() == Operation.Update
		    && periods.Any())
		{
			// The header copies its fields from the first period only, so the periods are assumed
			// to share description, status and part-time values.
			var firstPeriod = periods.First();
			header = GetEntityServices().Create<WorkScheduleHeaderEntity>();
			header.Client = GetServiceContext().Client;
			header.WorkSchedule = firstPeriod.WorkSchedule;
			header.Description = firstPeriod.Description;
			header.Status = firstPeriod.Status;
			header.PartTimePercentage = firstPeriod.PartTimePercentage;
			GetEntityServices().Attach(header);
			// Accepting changes makes the rebuilt header look unchanged, so that only values from
			// the file mark it as modified.
			header.AcceptChanges();
		}

		return header;
	}
	
	protected internal override void CallCustomRelationServices(IMasterFile masterFile, WorkScheduleHeaderEntity entity)
	{
		GetWorkScheduleWorker().SetRelations(masterFile, entity);
	}

	/// <summary>
	/// Retrieve Foundation Entity query 
	/// </summary>
	/// <returns></returns>
	protected internal override EntityQuery GetSelectQuery()
	{
		var query = new EntityQuery(typeof(WorkScheduleEntity)); // EntityQuery will be used to query in DB.
		query.AddFilter("client", GetClient());
		query.AddFilter("work_schedule", BinOpType.Eq, GetIdFilter());
		return query;
	} // End of Select Query entity

	/// <summary>
	/// Filter query to use in the merge in `updating an entity` for level masterfile and primary elements
	/// </summary>
	/// <param name="masterFile">Masterfile for the level to update</param>
	/// <returns>Filter query</returns>
	protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
	{
		return new TempTableQuery()
			.AppendExpression("client", TempTableOperator.Equal, GetClient())
			.And()
			.AppendExpression("work_schedule", TempTableOperator.Equal, masterFile.Id);
	} // End of GetFilterQuery

	
	/// <summary>
	/// Map  the data from MasterFile object (from XML) to Agresso entity type.
	/// </summary>
	/// <param name="masterFile">MasterFile from XML</param>
	/// <param name="entity">Entity to fill data with</param>
	protected internal override void MapToEntity(IMasterFile masterFile, WorkScheduleHeaderEntity entity)
	{
		// Periods are read before mapping, because any change to the header has to be copied onto
		// each of them.
		var periods = GetEntityServices().SelectEntities<WorkScheduleEntity>("work_schedule = '" + ToSqlLiteral(masterFile.Id) + "'");
		
		MapEntityFromMasterFile(entity, masterFile);

		// Header values are pushed to the periods only when the file actually changed something,
		// which keeps unchanged schedules from being rewritten.
		if (ValueChanged
		    && !SuppressSetModified)
		{
			entity.SetModified();

			foreach (var period in periods)
			{
				// These three fields are the ones shared between the header and its periods, so
				// they have to stay the same on both.
				period.PartTimePercentage = masterFile.GetFieldValue<bool>("PartTimePercentage");
				period.Description = masterFile.GetFieldValue<string>("Description");
				period.Status = masterFile.GetFieldValue<string>("Status");
				period.SetModified();
			}
		}
	} // End of Map_2_Entity

	private static string ToSqlLiteral(string value)
	{
		// Null becomes an empty literal, and each single quote is doubled, so "O'Neil" becomes
		// "O''Neil".
		return (value ?? string.Empty).Replace("'", "''");
	}
	#endregion Protected/Internal Methods
}  // End of Class: WorkScheduleHeaderParser
#endregion Generated Code
