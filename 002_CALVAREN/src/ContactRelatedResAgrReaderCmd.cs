/*
 * Maps contact master-file entries that belong to a resource onto relatives rows, matching
 * existing rows by client, resource id and name. New rows get a contact number from a counter held
 * in static fields and keyed by client. The counter is first read from the aagiddetail row with
 * attribute 'C21'. SaveNextContactNumber writes the current counter back for the client.
 */
using System;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Types;
using Agresso.Meta;

internal sealed class ContactRelatedResAgrReaderCmd : RelatedEntitySyncBase<Agresso.Interface.HRMS.Personnel.IRelatives, RelativesEntity>
{

	/// <summary>
	/// A value of -1 means no counter has been loaded yet; being static, the counter is shared by
	/// every instance.
	/// </summary>
	private static int nextResContact = -1;

	/// <summary>
	/// The client that nextResContact belongs to; a different client reloads the counter.
	/// </summary>
	private static object nextResContactClient;

	internal int GetNextContactNumber()
	{
		object client = GetServiceContext().Client;
		if (nextResContact < 0 || !object.Equals(nextResContactClient, client))
		{
			// Loads the stored value once per client; later calls for that client reuse the in-memory counter.
			nextResContact = LoadNextContactNumber(); // if no value then set to zero.
			nextResContactClient = client;
		}

		return nextResContact;
	}
	internal void SetNextContactNumber(int lastResConact)
	{
		nextResContact = lastResConact;
		// Recording the client here stops the next GetNextContactNumber call from reloading the
		// stored value over the number just set.
		nextResContactClient = GetServiceContext().Client;
	}
	
	protected override string GetRelatedMasterFileName()             
	{
		return "Contact";
	}
	
	protected override TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
	{
		TempTableQuery query = new TempTableQuery();

		// A row matches only when client, parent resource id and the master file's Name are all
		// equal.
		return query                           
			.AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client).And()
			.AppendExpression("resource_id", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id).And()
			.AppendExpression("name", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("Name"));
	}
	
	internal int LoadNextContactNumber()
	{
		string next_no = "";
		Sql sqlNextNo = new Sql("  SELECT next_no FROM aagiddetail");
			
		sqlNextNo.Append(" WHERE");
		sqlNextNo.Append("        attribute_id = 'C21' AND ");
		sqlNextNo.Append("        client = @client");
		sqlNextNo["client"] = GetServiceContext().Client;
		DatabaseContext.Current.ReadValue(sqlNextNo, ref next_no);
		// A missing or empty next_no starts numbering at 0; any other text goes to int.Parse,
		// which throws if it is not an integer.
		if (string.IsNullOrEmpty(next_no))
		{
			return 0;
		}
		
		return int.Parse(next_no);
	}       	        
	
	internal void SaveNextContactNumber()
	{
		Sql sqlNextNo = new Sql("  UPDATE aagiddetail SET");
							
		sqlNextNo.Append("        next_no = @next_no");
		sqlNextNo.Append(" WHERE");
		sqlNextNo.Append("        attribute_id = 'C21' AND ");
		sqlNextNo.Append("        client = @client");
		sqlNextNo["client"] = GetServiceContext().Client;
		// The value written comes from GetNextContactNumber, so it is reloaded from the table
		// first if the counter belongs to another client.
		sqlNextNo["next_no"] = GetNextContactNumber();
		DatabaseContext.Current.Execute(sqlNextNo);
	}
	
	protected override void MapToRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile childRelated, RelativesEntity entity)
	{
		int next_number;

		entity.ResourceId = childRelated.ParentMasterFile.Id;

		entity.Name = childRelated.GetFieldValue<string>("Name");

		// Only new rows take a number: with the counter at 5, ResContact becomes "5" and the
		// counter moves to 6.
		if (isNewRow)
		{
			entity.ResContact = GetNextContactNumber().ToString();
			next_number = GetNextContactNumber();
			next_number++;
			SetNextContactNumber(next_number);
		}

		base.MapToRelatedEntity(childRelated, entity);
		// When the base mapping leaves all three flags false, the row defaults to a relative
		// before SetBFlagFromCheckBoxes runs.
		if (entity.IsRelative == false && entity.IsEmergencyContact == false && entity.IsBeneficiary == false)
		{
			entity.IsRelative = true;
		}
		entity.SetBFlagFromCheckBoxes();
	}

	protected override IRow UseCaseAddRow(EntityBase parent)
	{
		return this.GetUseCase().AddRow(GetServiceContext().Client, GetMetaContext(), GetEntityDefinition().TableName, null);
	}
}
