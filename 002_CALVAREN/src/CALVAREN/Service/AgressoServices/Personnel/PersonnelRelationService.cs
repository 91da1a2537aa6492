using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;
using System.Linq;


namespace CALVAREN.Service.AgressoServices.Personnel
{
	/// <summary>
	/// This class handles the master knowlege for Personnel Relation Value, <see cref="IPersonnel"/>.
	/// It exposes entry points to implement PopulateMasterKnowledgeCollection and MapSingleRelationToRow in other Services for the Master Knowlege Framework.
	/// It also exposes entry points to make Personnel Relation Value comment on Inserted and Updated.
	/// </summary>
	internal sealed partial class PersonnelRelationService : BaseMultipleRelationService<IPersonnel, ResourceRelValueEntity>
	{
		internal PersonnelRelationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

		#region Properties and Variables

		/// <summary>
		/// The related master file name. 
		/// Defines the master file of the related Service.
		/// </summary>
		protected override string RelatedMasterFileName => "_Relation";

		#endregion

		#region Methods

		/// <summary>
		/// This method is used to map IRelationMasterFile from the CALVAREN framework's current master file
		/// to the Agresso entity <see cref="ResourceRelValueEntity"/>.
		/// </summary>
		/// <param name="masterFile">The CALVAREN framework's current master file <see cref="IRelationMasterFile"/></param>
		/// <param name="entity">The Agresso entity <see cref="ResourceRelValueEntity"/> to map to mapped to.</param>
		protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, ResourceRelValueEntity entity)
		{
			entity.ResourceId = masterFile.ParentMasterFile.Id;
			entity.RelAttrId = masterFile.GetFieldValue<string>("RelAttrId");


			// LineNo is removed so that it is not mapped onto the entity, because it only selects
			// the entity by position.
			RemoveField(masterFile, "LineNo", false); // Cant be set, only returned from Personnel.Relation get.

			// Dates are set only when they differ from the entity's current values, so unchanged
			// rows are left untouched.
			SetAndValidateIfValueIsDifferent(entity, masterFile, "DateFrom", "date_from");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "DateTo", "date_to");

			// The base mapping runs last, after LineNo has been removed and the dates have been
			// set.
			base.MapToRelatedEntity(masterFile, entity);
		}

		/// <summary>
		/// Assebling a query that retrieves relations belonging to the parent Personnel.
		/// </summary>
		/// <param name="masterFile">Current master file in the generic master knowledge.</param>
		/// <returns>a <see cref="TempTableQuery"/> object in which its values determine the top of the query.</returns>
		protected override TempTableQuery GetFilterQuery(IRelatedMasterFile masterFile)
		{
			return new TempTableQuery()
				.AppendExpression("client", TempTableOperator.Equals, Ctx.Client).And()
				.AppendExpression("resource_id", TempTableOperator.Equals, masterFile.ParentMasterFile.Id).And()
				.AppendExpression("rel_attr_id", TempTableOperator.Equals, masterFile.GetFieldValue<string>("RelAttrId"));
		}

		/// <summary>
		/// Not used in this Service.
		/// </summary>
		/// <param name="entity">Not used in this Service.</param>
		protected override void BeforeEntityAction(ResourceRelValueEntity entity)
		{
		}

		/// <summary>
		/// The is the implementation of the generic master knowlege's <see cref="RetrieveEntityFromDataCarrier(IRelatedMasterFile, TempTableQuery)"/>, but for this 
		/// Service only.
		/// It sorts entities by <c>"date_from"</c> and <c>"rel_value"</c>.
		/// </summary>
		/// <param name="masterFile">The current master file in the generic master knowlege.</param>
		/// <param name="query">The select <see cref="TempTableQuery"/> in the generic master knowlege used to select entities from the doperation framework.</param>
		/// <returns>The entity at the master file's line number, or null if there is none.</returns>
		protected override ResourceRelValueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile masterFile, TempTableQuery query)
		{
			if (!Entities.ContainsKey(query.FilterExpression))
			{
				// Each filter's list is built once and cached under its filter expression. Sorting
				// by start date and then by value gives a stable order, so each line number always
				// points at the same entity.
				Entities.Add(query.FilterExpression, CalvarenDataCarrier.SelectEntities<ResourceRelValueEntity>(query).OrderBy(entity => entity.DateFrom).ThenBy(entity => entity.RelValue).ToList());
			}

			// LineNo is used as a zero-based position in the sorted list, not matched against a
			// stored line number.
			int relevantLineNoFromCMF = masterFile.GetFieldValue<int>("LineNo");

			// A line number at or past the end of the list returns null, and the row is then
			// treated as not found. For example, with 3 entities, line numbers 0 to 2 match and
			// line number 3 gives null.
			return Entities[query.FilterExpression].Count > relevantLineNoFromCMF ? Entities[query.FilterExpression][relevantLineNoFromCMF] : null;
		}
		#endregion
	}
}
