/*
 * Imports position master-file records into the aprpost table. Each incoming record is mapped onto
 * a PositionEntity with its employment relation values, and newly added position roles are then
 * pushed into role access. BeforeSave copies a position's end date onto its still-open relation
 * values and records each position's id and end date in _dateToUpdates. PostSave runs only after a
 * successful save: it writes those end dates back to aprpost with direct SQL, then saves role
 * access once per dimension value. BeforeSave must therefore run before PostSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Interface.HRMS.Position;
using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

internal sealed class IpostService : MasterFileImporter<IPosition, PositionEntity>
{
    /// <summary>
    /// Both services are created lazily, on first use through the positionRole and roleAccess
    /// properties.
    /// </summary>
    private readonly Lazy<IPositionRole> roleService = ObjectFactory.CreateInstanceLazy<IPositionRole>();
    private readonly Lazy<IRoleAccess> roleAccessService = ObjectFactory.CreateInstanceLazy<IRoleAccess>();
    /// <summary>
    /// Starts empty, so a PostSave that runs without an earlier BeforeSave issues no date updates.
    /// </summary>
    private IEnumerable<Tuple<string, DateTime>> _dateToUpdates = new List<Tuple<string, DateTime>>();

    public IpostService(CalvarenServiceContext context) : base(context)
    {
    }

    protected override string GetTableName()
    {
        return "aprpost";
    }

    protected override string GetIdFieldName()
    {
        return "post_id";
    }

    protected override System.Type RelatedEntityType()
    {
        return typeof(EmploymentRelValueEntity);
    }

    /// <summary>
    /// Builds a new mapper on every access, bound to the current context and modification entity.
    /// </summary>
    private PositionRoleMapper dimvalueCrudAction
    {
        get
        {
            return new PositionRoleMapper(
                GetServiceContext(),
                GetModificationMainEntity());
        }
    }

    private IPositionRole positionRole
    {
        get
        {
            return roleService.Value;
        }
    }

    private IRoleAccess roleAccess
    {
        get { return roleAccessService.Value; }
    }

    protected internal override FlexiFieldManager<IPosition, PositionEntity> CreateEntityFactory()
    {
        return new FlexiFieldManager<IPosition, PositionEntity>(GetServiceContext(), GetModificationMainEntity());
    }

    protected internal override AssetBookSaverBase CreateAttachmentHandler()
    {
        return new EmploymentRelValueRelation(GetServiceContext(), GetModificationMainEntity());
    }

    protected internal override bool IsAutonumberEnabled()
    {
        return false;
    }

    protected internal override DataCarrier UseCaseSelect(EntityQuery query)
    {
        var dataCarrier = base.UseCaseSelect(query);

        // Loads position role data into the same carrier, so roles are returned together with the
        // selected positions.
        positionRole.LoadData(GetServiceContext().Client, dataCarrier);

        return dataCarrier;
    }

    protected internal override bool BeforeSave()
    {
        CheckCodesUsage();

        // Taken after CheckCodesUsage and materialised with ToList. The pairs hold the id and end
        // date values as they are at this point.
        _dateToUpdates = GetModificationMainEntity().GetEntities<PositionEntity>().Select(x => Tuple.Create(x.PostId, x.DateTo)).ToList();

        return base.BeforeSave();
    }

    protected internal override bool PostSave(bool saveSucceeded)
    {
        if (saveSucceeded)
        {
            // The end-date writes run before any role access is saved, and they are not undone if
            // a later role save fails.
            UpdateRelValuesToPost();

            if (GetModificationMainEntity().GetEntities<PositionRoleEntity>().Any(x => x.RowState == RowStateType.Added))
            {
                // Groups added roles by dimension value so each post's transfer list is loaded,
                // extended and saved once. For example, three added roles on two posts give two
                // Save calls.
                foreach (var positionRoles in
                         GetModificationMainEntity().GetEntities<PositionRoleEntity>()
                             .Where(x => x.RowState == RowStateType.Added)
                             .GroupBy(x => x.DimValue))
                {
                    var positionRolesDc = positionRole.GetTransferListRole(GetServiceContext().Client, positionRoles.Key);

                    roleAccess.LoadData(GetServiceContext().Client, positionRolesDc);

                    foreach (var postRole in positionRoles.ToArray())
                    {
                        roleAccess.AddItem(GetServiceContext().Client, positionRolesDc, postRole.DimValue, postRole.RoleId);
                    }

                    // On failure, the error text is read from the modification entity and
                    // recorded. The method then returns false without calling base.PostSave.
                    saveSucceeded = roleAccess.Save(GetServiceContext().Client, positionRolesDc);
                    if (!saveSucceeded)
                    {
                        var errorMessage = GetServiceContext().ExtractErrors(GetModificationMainEntity());
                        GetServiceContext().AddError(new Exception(errorMessage));
                        return false;
                    }
                }
            }
        }
        return base.PostSave(saveSucceeded);
    }

    private void UpdateRelValuesToPost()
    {
        foreach (var dateToUpdate in _dateToUpdates)
        {
            // Parameters carry every value, and one UPDATE runs per recorded pair through
            // DatabaseContext.Current, separate from the entity save.
            var updateQuery = "  UPDATE aprpost SET" +
                              "        date_to = @date_to" +
                              " WHERE" +
                              "        client = @client AND " +
                              "        post_id = @post_id";
            var sql = (Sql)updateQuery;

            sql["date_to"] = dateToUpdate.Item2;
            sql["post_id"] = dateToUpdate.Item1;
            sql["client"] = GetServiceContext().Client;
            DatabaseContext.Current.Execute(sql);
        }
    }

    private void CheckCodesUsage()
    {
        PositionEntity dateToChanged;

        // A position whose DateTo is not TDate.Max counts as ended. Any of its relation values
        // still open at TDate.Max take the position's DateTo, while relation values that already
        // have an earlier end date keep it.
        foreach (var updatedPosition in GetModificationMainEntity().GetEntities<PositionEntity>().Where(x => x.DateTo != (DateTime)TDate.Max))
        {
            dateToChanged = updatedPosition;
            foreach (var relValue in dateToChanged.Details<EmploymentRelValueEntity>().Where(x => x.DateTo == (DateTime)TDate.Max))
            {
                relValue.DateTo = dateToChanged.DateTo;
            }
        }
    }

    protected internal override void CallCustomRelationServices(IMasterFile master, PositionEntity table)
    {
        dimvalueCrudAction.SetRelations(master, table);
    }
    
    protected internal override EntityQuery GetSelectQuery()
    {
        return new EntityQuery(typeof(PositionEntity))
            .AddFilter("client", GetClient())
            .AddFilter("post_id", BinOpType.Like, GetIdFilter());
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile master)
    {
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equals, GetClient()).And()
            .AppendExpression("post_id", TempTableOperator.Equals, master.Id);
    }

    protected internal override void MapToEntity(IMasterFile master, PositionEntity table)
    {
        base.MapToEntity(master, table);

        table.PostId = master.GetFieldValue<string>("PostId");

        SetAndValidateIfValueIsDifferent(table, master, "WageRule", "wage_rule");
        SetAndValidateIfValueIsDifferent(table, master, "Variant", "variant");
        SetAndValidateIfValueIsDifferent(table, master, "ScaleId", "scale_id");

        // A record with no DateTo field becomes open-ended at TDate.Max, which CheckCodesUsage
        // then leaves alone.
        if (!master.FieldExists("DateTo", true))
        {
            table.DateTo = TDate.Max;
        }

        MapEntityFromMasterFile(table, master);
    }

    protected override void SetAutonumberIdOnMainAndRelatedEntities(PositionEntity masterEntity, string autonumberId, IMasterFile master)
    {
        // Every relation value gets the new PostId. RelValue is replaced only when it points back
        // at this record through the master's attribute and id.
        foreach (var entity in masterEntity.Details<EmploymentRelValueEntity>())
        {
            if (entity.RelAttrId == master.AttributeId && entity.RelValue == master.Id)
            {
                entity.RelValue = autonumberId;
            }
            entity.PostId = autonumberId;
        }
        // Roles and document index values are found by comparing against the old PostId, so these
        // loops must run before masterEntity.PostId is reassigned.
        foreach (var positionRole in GetModificationMainEntity().GetEntities<PositionRoleEntity>().Where(x => x.DimValue == masterEntity.PostId))
        {
            positionRole.DimValue = autonumberId;
        }

        foreach (var indexValueEntity in masterEntity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(x => x.IndexValue == masterEntity.PostId))
        {
            indexValueEntity.IndexValue = autonumberId;
        }

        // Assigned last, because the filters above still depend on the previous id.
        masterEntity.PostId = autonumberId;
    }
}
