using System.Data;
using System.Runtime.CompilerServices;
using System.Web;
using Agresso.ActFramework;
using Agresso.BaseUserEvent;
using Agresso.Interface.ApplicationServices;
using Agresso.Interface.CommunicationFramework;
using Agresso.Interface.CommunicationFramework.Contracts.Message20;
using Agresso.Interface.Communications.SaveRequest;
using Agresso.Interface.Communications.SaveResponse;
using Agresso.Interface.Core.BusinessClasses;
using Agresso.Interface.Core.Services;
using Agresso.Interface.Core.User;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.Fundamentals.Users;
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
/// Class that is used for mapping the related master file 'RoleClient' to user role details.
/// </summary>
internal sealed class UserRoleDetailSync : RelatedEntitySyncBase<IUser, UserDetailEntity>
{
    private string roleId;
    
	/// <summary>
	/// The name of the file reference or table function containing the business logic data (only names of non-supressed masterfiles must be used, e.g. viewTemplate names cannot be used).
	/// </summary>
	protected override string GetRelatedMasterFileName()
	{
		return "RoleClient";
	}

	/// <summary>
	/// Get the entity that represents the related masterfile, and create it if necessary.
	/// </summary>
	/// <param name="relatedMasterFile">The related masterfile.</param>
	/// <returns>The User Detail entity.</returns>
	protected override UserDetailEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
	{
        // Stored on the instance because GetFilterQuery reads it; this must run before
        // GetFilterQuery is called, or the previous row's role is used. A missing role becomes an
        // empty string rather than null.
        this.roleId = relatedMasterFile.GetFieldValue<string>("RoleId") ?? "";

        var query = GetFilterQuery(relatedMasterFile);
        var userDetail = RetrieveEntityFromDataCarrier(relatedMasterFile, query);
        // An explicit Insert always adds a new detail row, even when a matching row already
        // exists.
        if (userDetail == null || relatedMasterFile.Operation == Operation.Insert)
		{
	        // The row is added through the use case and then read back with the same query, so the
	        // returned entity is the one the use case created.
	        GetUseCase().AddUserDetailRow(GetBusinessEntity(), relatedMasterFile.GetFieldValue<string>("Client"), this.roleId, true, relatedMasterFile.Id);
	        userDetail = RetrieveEntityFromDataCarrier(relatedMasterFile, query);
		}
		else
			this.SkipValidation = true;
		
		return userDetail;
	}

	/// <summary>
	/// Gets temporary table query specifying related master file classes records. (If both client and company are specified for some tables they can refer to different clients.)
	/// </summary>
	/// <param name="relatedMasterFile">The related master file.</param>

	/// <returns>A <see cref="TempTableQuery"/> reference which specifies related master file classes records.</returns>
	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		// The key is user, client and role together, so one user can hold several roles per
		// client, each a separate row.
		return new TempTableQuery().AppendExpression("user_id", TempTableOperator.Equal, relatedMasterFile.Id)
		    .And().AppendExpression("client", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("Client"))
		    .And().AppendExpression("role_id", TempTableOperator.Equal, this.roleId);
	}

	/// <summary>
	/// Maps entity members to master file fields.
	/// </summary>
	/// <param name="masterFile">The masterfile class data.</param>
	/// <param name="entity">The User Detail entity.</param>
	protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, UserDetailEntity entity)
	{
		// Without a role value the field is dropped from the import rather than written as empty,
		// which keeps the existing role.
		if (masterFile.HasFieldWithValue("RoleId"))
			entity.RoleId = masterFile.GetFieldValue<string>("RoleId");
		else
			this.RemoveField(masterFile, "RoleId", true);
		
		// Client is written even when null, unlike RoleId.
		entity.Client = masterFile.GetFieldValue<string>("Client");

		this.MapEntityFromMasterFile(entity, masterFile);
	}
}
