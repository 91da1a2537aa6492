/*
 * Imports position codes from master files into PositionCodeEntity rows, looking them up by client
 * and post code. New codes are autonumbered under the aprposcode attribute into the post_code
 * field. SetAutonumberIdOnMainAndRelatedEntities then writes the issued number into the post code,
 * into the relation values attached to the entity and into the matching document index values.
 * Before handling, a new entity is rejected when the POCO workflow is in use for its client and
 * the post code still has rows in the aprposcode workflow mapping table. MapToEntity runs the base
 * mapping first, then sets the post code and the optional fields.
 */
using System.CodeDom.Compiler;
using System.Linq;

internal sealed class PositionCodeMapping : MasterFileImporter<Agresso.Interface.HRMS.Position.IPositionCode, Agresso.Interface.HRMS.Position.PositionCodeEntity>
{
    /// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetAutoNumberAttribute()
    {
        // The same attribute name also selects the workflow mapping table that
        // IsPostCodeAwaitingApproval counts rows in.
        return "aprposcode";
    }
    /// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetAutonumberField()
    {
        return "post_code";
    }
	/// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected internal override FlexiFieldManager<Agresso.Interface.HRMS.Position.IPositionCode, Agresso.Interface.HRMS.Position.PositionCodeEntity> CreateEntityFactory()
    {
        return new FlexiFieldManager<Agresso.Interface.HRMS.Position.IPositionCode, Agresso.Interface.HRMS.Position.PositionCodeEntity>(GetServiceContext(), GetFilterProvider());
    }
	/// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected internal override AssetBookSaverBase CreateAttachmentHandler()
    {
        return new RelValueRelationLoader(GetServiceContext(), GetFilterProvider());
    }
	/// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected internal override bool IsAutonumberEnabled()
    {
        return true;
    }

    /// <summary>
    /// Creates the workflow.
    /// </summary>
    /// <returns>ICreateWorkflow.</returns>
    private static Agresso.Interface.Fundamentals.WorkFlow.ICreateWorkflow CreateWorkflow()
    {
        return Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.WorkFlow.ICreateWorkflow>();
    }
    /// <summary>
    /// Creates the object identifier.
    /// </summary>
    /// <returns>IObjectId.</returns>
    private static Agresso.Interface.Fundamentals.WorkFlow.IObjectId CreateObjectId()
    {
        return Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.WorkFlow.IObjectId>();
    }
	
    /// <inheritdoc />
    protected internal override Agresso.Foundation.EntityQuery  GetSelectQuery()
    {
        Agresso.Foundation.EntityQuery  selectQuery = new Agresso.Foundation.EntityQuery (typeof(Agresso.Interface.HRMS.Position.PositionCodeEntity));
        selectQuery.AddFilter("client", GetClient());
        // The select is limited to the current client and to post codes equal to the id filter.
        selectQuery.AddFilter("post_code", Agresso.Foundation.BinOpType.EqualTo, GetIdFilter());
        return selectQuery;
    }

    /// <summary>
    /// Gets the context-sensitive query.
    /// </summary>
    protected internal override Agresso.Meta.TempTableQuery  GetFilterQuery(CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
        Agresso.Meta.TempTableQuery  query = new Agresso.Meta.TempTableQuery ();
        // The master file's Id is used as the post code value, matching what
        // IsPostCodeAwaitingApproval and SetAutonumberIdOnMainAndRelatedEntities treat as the
        // incoming id.
        query = query.AppendExpression("client", Agresso.Meta.TempTableOperator.EqualTo, GetClient()).And().AppendExpression("post_code", Agresso.Meta.TempTableOperator.EqualTo, masterFile.Id);
        return query;
    }

    /// <inheritdoc />
    protected internal override void BeforeHandleMasterfile(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.HRMS.Position.PositionCodeEntity entity)
    {
        // Base handling runs first. Because && short-circuits, the workflow check runs only for
        // entities whose RowState is New, and the database count runs only when the POCO workflow
        // is in use for that client.
        base.BeforeHandleMasterfile(masterFile, entity);
        if (entity.RowState == Agresso.Types.RowStateType.New && CreateWorkflow().IsWorkflowInUse(entity.Client, "POCO") && IsPostCodeAwaitingApproval(masterFile.Id))
        {
            // Throwing ends handling of this master file, and the exception carries the
            // master-file Id with the message.
            throw new IdMessageException(masterFile.Id, "The position code has not been approved in workflow");
        }
    }

    /// <summary>
    /// Determines whether post code is awaiting approval.
    /// </summary>
    /// <param name="postCodeId">Id of the post.</param>
    /// <returns><c>true</c> if [is post code awaiting approval] [the specified post code id]; otherwise, <c>false</c>.</returns>
    private bool IsPostCodeAwaitingApproval(string postCodeId)
    {
        // Starts at 0, so the method returns false unless the count read back is greater than
        // zero.
        int awaitingApproval = 0;
        // Single quotes are doubled before the values go inside quoted SQL literals, e.g. A'B
        // becomes A''B. A null client or id stays null and interpolates as an empty literal.
        string client = GetServiceContext().Client?.Replace("'", "''");
        string postCode = postCodeId?.Replace("'", "''");
        // The table name comes from GetMappingTable for the aprposcode attribute. Rows counted are
        // those in that table for this client and post code.
        var pendingAttributesSql = new Agresso.Foundation.Sql($@"SELECT COUNT(*) FROM {CreateObjectId().GetMappingTable("aprposcode")} WHERE client = '{client}' AND post_code = '{postCode}'");
        Agresso.Foundation.DatabaseContext.Current.ReadValue(pendingAttributesSql, ref awaitingApproval);
        return awaitingApproval > 0;
    }
	
    /// <inheritdoc />
    protected internal override void MapToEntity(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.HRMS.Position.PositionCodeEntity entity)
    {
     	base.MapToEntity(masterFile, entity);
        // PostCode comes straight from the master file. SetAutonumberIdOnMainAndRelatedEntities
        // can later replace it with an autonumber value.
        entity.PostCode = masterFile.GetFieldValue<string>("PostCode");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "WageRule", "wage_rule");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Variant", "variant");
        // When the master file has no DateTo field, the entity's DateTo is set to TDate.Max before
        // the remaining fields are mapped.
        if (!masterFile.FieldExists("DateTo", true))
        {
            entity.DateTo = (System.DateTime)Agresso.Types.TDate.Max;
        }
     MapEntityFromMasterFile(entity, masterFile);
	}

    /// <summary>
    /// Sets the autonumber identifier on main and related entities.
    /// </summary>
    /// <param name="parentEntity">The parent entity.</param>
    /// <param name="autoNumberValue">The auto number value.</param>
    /// <param name="masterFile">The master file.</param>
    protected override void SetAutonumberIdOnMainAndRelatedEntities(Agresso.Interface.HRMS.Position.PositionCodeEntity parentEntity, string autoNumberValue, CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
        // RelValue is replaced only on details that point at this master file's attribute and
        // incoming Id. The three AttVal fields, however, are set to the new number on every
        // RelValueEntity detail.
        foreach (Agresso.Interface.Fundamentals.Attributes.RelValueEntity relValueEntity in parentEntity.Details<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>())
        {
            if (relValueEntity.RelAttrId == masterFile.AttributeId && relValueEntity.RelValue == masterFile.Id)
            {
                relValueEntity.RelValue = autoNumberValue;
            }
            relValueEntity.AttValFrom = autoNumberValue;
            relValueEntity.AttValTo = autoNumberValue;
            relValueEntity.AttValue = autoNumberValue;
        }

        // Document index values are matched on the current PostCode, so this loop must run before
        // PostCode is overwritten below. For example, with PostCode P1 and autonumber 1005, index
        // values equal to P1 become 1005.
        foreach (Agresso.Interface.DocArchive.DocIndexValueEntity docIndexValueEntity in parentEntity.GetDataCarrier().GetEntities<Agresso.Interface.DocArchive.DocIndexValueEntity>().Where(docIndexValue => docIndexValue.IndexValue == parentEntity.PostCode))
        {
            docIndexValueEntity.IndexValue = autoNumberValue;
        }
        parentEntity.PostCode = autoNumberValue;
    }
}
