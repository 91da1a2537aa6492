using System.Data;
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
using Agresso.Interface.Core.BusinessClasses;
using Agresso.Interface.Core.Services;
using Agresso.Interface.Core.User;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.PCB.Project;
using Agresso.Interface.ProcurementAndSales.Product;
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
/// Class that is used for mapping the related master file 'Kit' to the kit components of a product.
/// </summary>
internal sealed class KitComponentSync : RelatedEntitySyncBase<IProductMasterfile, KitComponentEntity>
{
	/// <summary>
	/// The name of the file reference or table function containing the business logic data (only names of non-supressed masterfiles must be used, e.g. viewTemplate names cannot be used).
	/// </summary>
	protected override string GetRelatedMasterFileName()
	{
		return "Kit";
	}
	
	/// <summary>
	/// Gets temporary table query specifying related master file classes records. (If both client and company are specified for some tables they can refer to different clients.)
	/// </summary>
	/// <param name="relatedMasterFile">The related master file.</param>

	/// <returns>A <see cref="TempTableQuery"/> reference which specifies related master file classes records.</returns>
	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		// The parent article comes from the importer's current state, not from the related master
		// file, so this only works while that importer is processing the matching product.
		return new TempTableQuery()
			.AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
			.And().AppendExpression("main_article_id", TempTableOperator.Equal, ProductArticleImporter.GetCurrentArticleId())
			.And().AppendExpression("sequence_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("SequenceNo"));
	}
	
	/// <summary>
	/// Maps entity members to master file fields.
	/// </summary>
	/// <param name="masterFile">The <see cref="IRelatedMasterFile" /> that contains the data.</param>
	/// <param name="entity">The <typeparamref name="TBusinessRelatedEntity" /> data carrier.</param>
	protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, KitComponentEntity entity)
	{
		// Set explicitly before base mapping so the entity keeps the key value it was looked up
		// by.
		entity.SequenceNo = masterFile.GetFieldValue<int>("SequenceNo");
    
		base.MapToRelatedEntity(masterFile, entity);
	}
}
