/*
 * Loads, maps and saves position master records in the aprpost table through the generic
 * master-file base, and adds position role, role access and document index handling. Select
 * results also get position role data loaded into the same carrier. BeforeSave gives still-open
 * employment relation values the end date of their closed position and records each position's id
 * and end date. After a valid save, PostSave writes those end dates straight to aprpost and sends
 * newly added position roles to role access, one transfer list per dimension value. PostSave
 * depends on the list BeforeSave fills, so BeforeSave must run first.
 */
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;

namespace CALVAREN.Service.AgressoServices.Position
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CALVAREN.Definition.Structures;
    using CALVAREN.Service.Base;

    using Agresso.Foundation;
    using Agresso.Interface.Fundamentals.Users;
    using Agresso.Interface.HRMS.Personnel;
    using Agresso.Interface.HRMS.Position;
    using Agresso.Meta;
    using Agresso.Interface.DocArchive;
    using Agresso.Types;
    

    /// <summary>
    /// Provides services managing positions.
    /// </summary>
    internal sealed class PositionService : BaseMasterFileService<IPosition, PositionEntity>
    {
        #region Fields

        /// <summary>
        /// Created on first use; every later call to GetPositionRoleService_Agr returns this same
        /// instance.
        /// </summary>
        private readonly Lazy<IPositionRole> _positionRoleService = ObjectFactory.CreateInstanceLazy<IPositionRole>();

        private readonly Lazy<IRoleAccess> _roleAccessService = ObjectFactory.CreateInstanceLazy<IRoleAccess>();

        /// <summary>
        /// Filled by BeforeSave with one (PostId, DateTo) pair per position and read by
        /// UpdatePositionDates. It starts empty, so UpdatePositionDates does nothing if BeforeSave
        /// has not run.
        /// </summary>
        private IEnumerable<Tuple<string, DateTime>> _postDatesTo = new List<Tuple<string, DateTime>>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionService" /> class.
        /// </summary>
        /// <param name="ctx">Context of type <see cref="CalvarenServiceContext"/></param>
        public PositionService(CalvarenServiceContext ctx) : base(ctx)
        {
        }

        #endregion

        #region Overrided members

        /// <summary>
        /// Gets the autonumber entity table.
        /// </summary>
        protected override string AutoNumberEntityTable => "aprpost";

        /// <summary>
        /// Gets the autonumber entity field.
        /// </summary>
        protected override string AutoNumberField => "post_id";

        /// <summary>
        /// Gets the autonumber relation entity.
        /// </summary>
        protected override Type AutoNumberRelationEntity => typeof(EmploymentRelValueEntity);
        
            
        /// <summary>
        /// Unlike the lazy getters below, this builds a new PositionRoleService on every call,
        /// sharing this service's context and data carrier.
        /// </summary>
        private PositionRoleService GetPositionRoleService()
        {
            return new PositionRoleService(Ctx, CalvarenDataCarrier);
        }

        private IPositionRole GetPositionRoleService_Agr()
        {
            return _positionRoleService.Value;
        }

        private IRoleAccess GetRoleAccessService_Agr()
        {
            return _roleAccessService.Value;
        }

        /// <summary>
        /// Gets the FlexiFieldService.
        /// </summary>
        protected internal override FlexiFieldService<IPosition, PositionEntity> FlexiFieldService
        {
            // A new FlexiFieldService is built on each access, bound to the current context and
            // carrier.
            get { return new FlexiFieldService<IPosition, PositionEntity>(Ctx, CalvarenDataCarrier); }
        }

        /// <summary>
        /// Gets the Relation service associated to model
        /// </summary>
        protected internal override IRelationService RelationService
        {
            get { return new PositionRelationService(Ctx, CalvarenDataCarrier); }
        }


        /// <summary>
        /// Gets a value indicating whether autonumbering is relevant (as opposed to when id is supplied by source).
        /// </summary>
        protected internal override bool AllowAutonumber
        {
            get { return false; }
        }

        protected internal override DataCarrier UseCaseSelect(EntityQuery query)
        {
            DataCarrier result = base.UseCaseSelect(query);
            // Role data is loaded into the carrier that base selection returned, so positions and
            // their roles come back together.
            GetPositionRoleService_Agr().LoadData(Ctx.Client, result);
            return result;
        }

        protected internal override bool BeforeSave()
        {
            // Runs before the snapshot and before the base save, so the end dates copied onto
            // child rows are saved with them.
            CheckForPositionDateToUpdate();
            var positionEntities = CalvarenDataCarrier.GetEntities<PositionEntity>();
            // ToList fixes the pairs now, so PostSave uses these values and does not re-query
            // entities that the save may have changed.
            _postDatesTo = positionEntities.Select(x => new Tuple<string, DateTime>(x.PostId, x.DateTo)).ToList();
            return base.BeforeSave();
        }

        protected internal override bool PostSave(bool isValid)
        {
            if (isValid)
            {
                // Runs before base.PostSave and only when the save was valid, writing each
                // recorded end date back by client and post id.
                UpdatePositionDates();
                IEntityCollection<PositionRoleEntity> positionRoleEntities = CalvarenDataCarrier.GetEntities<PositionRoleEntity>();
                // Used only as a cheap check before grouping; with no added roles, role access is
                // not touched.
                bool addedEntities = positionRoleEntities.Any(x => x.RowState == RowStateType.Added);

                if (addedEntities)
                {
                    IEnumerable<PositionRoleEntity> addedRoleEntities =
                        CalvarenDataCarrier.GetEntities<PositionRoleEntity>()
                            .Where(x => x.RowState == RowStateType.Added);
                    // One transfer list and one Save per position. For example, three added roles,
                    // two for position P1 and one for P2, give two groups and two Save calls.
                    IEnumerable<IGrouping<string, PositionRoleEntity>> roleEntityGroups =
                        addedRoleEntities.GroupBy(x => x.DimValue);
                    foreach (IGrouping<string, PositionRoleEntity> roleEntityGroup in roleEntityGroups)
                    {
                        DataCarrier transferList =
                            GetPositionRoleService_Agr().GetTransferListRole(Ctx.Client, roleEntityGroup.Key);
                        GetRoleAccessService_Agr().LoadData(Ctx.Client, transferList);
                        foreach (PositionRoleEntity posRole in roleEntityGroup.ToArray())
                        {
                            GetRoleAccessService_Agr().AddItem(Ctx.Client, transferList, posRole.DimValue,
                                                               posRole.RoleId);
                        }

                        // Each group's result overwrites isValid. The first failure stops the loop
                        // and records the error. The method then returns false without calling
                        // base.PostSave, and groups already saved stay saved.
                        isValid = GetRoleAccessService_Agr().Save(Ctx.Client, transferList);
                        if (!isValid)
                        {
                            string message = Ctx.ExtractErrors(CalvarenDataCarrier);
                            Ctx.AddError(new Exception(message));
                            return false;
                        }
                    }
                }
            }

            // Reached when the save was invalid, which passes false through, or when every role
            // group saved.
            return base.PostSave(isValid);
        }

        private void UpdatePositionDates()
        {
            Sql g_sql;

            foreach (var tuple in _postDatesTo)
            {
                // Assigning the string starts a fresh statement each time, so the appends below do
                // not pile up across iterations.
                g_sql = "  UPDATE aprpost SET";
                g_sql.Append("        date_to = @date_to");
                g_sql.Append(" WHERE");
                g_sql.Append("        client = @client AND ");
                g_sql.Append("        post_id = @post_id");
                // Values are bound as named parameters matching the @ placeholders, not joined
                // into the SQL text.
                g_sql["date_to"] = tuple.Item2;
                g_sql["post_id"] = tuple.Item1;
                g_sql["client"] = Ctx.Client;
                DatabaseContext.Current.Execute(g_sql);
            }
        }

        private void CheckForPositionDateToUpdate()
        {
            // TDate.Max marks an open-ended position, so only positions with a real end date are
            // considered.
            var posEntities = CalvarenDataCarrier.GetEntities<PositionEntity>().Where(x => x.DateTo != TDate.Max);
            foreach (PositionEntity masterRow in posEntities)
            {
                // Only children that are still open-ended take the position's end date; a child
                // with its own end date keeps it.
                var employmentRelValueEntities = masterRow.Details<EmploymentRelValueEntity>().Where(x => x.DateTo == TDate.Max);
                foreach (EmploymentRelValueEntity child in employmentRelValueEntities)
                {
                    child.DateTo = masterRow.DateTo;
                }

            }
        }

        protected internal override void CallCustomRelationServices(
            IMasterFile masterFile, PositionEntity entity)
        {
            // Uses the new PositionRoleService built per call, not the lazily held IPositionRole.
            GetPositionRoleService().SetRelations(masterFile, entity);
        }

        /// <summary>
        /// Creates and returns the entity query used to get data from storage.
        /// </summary>
        /// <returns>An entity query instance as a <see cref="EntityQuery"/>.</returns>
        protected internal override EntityQuery GetSelectQuery()
        {
            EntityQuery entityQuery = new EntityQuery(typeof(PositionEntity));
            entityQuery.AddFilter("client", Client);
            // The id filter goes through a Like comparison, so GetIdFilter can yield a pattern
            // rather than a single id.
            entityQuery.AddFilter("post_id", BinOpType.Like, GetIdFilter());

            return entityQuery;
        }

        /// <summary>
        /// Gets the filter query used to map data with another service.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        /// <returns></returns>
        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            TempTableQuery query = new TempTableQuery();
            // Matches exactly one position: the current client and the master file's id.
            query.AppendExpression("client", TempTableOperator.Equal, Client).And().
                AppendExpression("post_id", TempTableOperator.Equal, masterFile.Id);
            return query;
        }

        /// <summary>
        /// Maps properties from a master file to the domain entity.
        /// </summary>
        /// <param name="dataMapping">The data mapping.</param>
        /// <param name="entity">The position entity.</param>
        protected internal override void MapToEntity(IMasterFile dataMapping, PositionEntity entity)
        {
            base.MapToEntity(dataMapping, entity);
            entity.PostId = dataMapping.GetFieldValue<string>("PostId");

            // WageRule, Variant and ScaleId are each copied to the named column through
            // SetAndValidateIfValueIsDifferent.
            SetAndValidateIfValueIsDifferent(entity, dataMapping, "WageRule", "wage_rule");
            SetAndValidateIfValueIsDifferent(entity, dataMapping, "Variant", "variant");
            SetAndValidateIfValueIsDifferent(entity, dataMapping, "ScaleId", "scale_id");

            // When the master file supplies no DateTo, the position is made open-ended with
            // TDate.Max, which CheckForPositionDateToUpdate then skips.
            if (!dataMapping.FieldExists("DateTo", true))
            {
                entity.DateTo = TDate.Max;
            }

            // Remaining fields are mapped after the specific ones above.
            this.MapEntityFromMasterFile(entity, dataMapping);
        }

        /// <summary>
        /// Sets autonumber to main entity and all related entities.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="autoNumber">The autonumber value.</param>
        /// <param name="masterFile">>The master file.</param>
        protected override void SetAutonumberIdOnMainAndRelatedEntities(
            PositionEntity entity, string autoNumber, IMasterFile masterFile)
        {
            // PostId still holds the old id until the last line. The role and document index
            // filters below compare against it, so it must change last.
            PositionEntity refreshedEntity = entity;
            foreach (EmploymentRelValueEntity child in refreshedEntity.Details<EmploymentRelValueEntity>())
            {
                // RelValue is replaced only when the child refers to this master file's attribute
                // and old id; PostId is set on every child regardless.
                if (child.RelAttrId == masterFile.AttributeId && child.RelValue == masterFile.Id)
                {
                    child.RelValue = autoNumber;
                }

                child.PostId = autoNumber;
            }

            // Roles are found in CalvarenDataCarrier by their DimValue still equal to the old post
            // id.
            foreach (PositionRoleEntity positionRoleEntity in CalvarenDataCarrier.GetEntities<PositionRoleEntity>().Where(x => x.DimValue == refreshedEntity.PostId))
            {
                positionRoleEntity.DimValue = autoNumber;
            }

            // Document index values are taken from the entity's own data carrier, not from
            // CalvarenDataCarrier.
            foreach (DocIndexValueEntity positionDocIndex in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(x => x.IndexValue == refreshedEntity.PostId))
            {
                // Only index values equal to the old post id are renamed; others are left as they
                // are.
                positionDocIndex.IndexValue = autoNumber;
            }


            // Changed last because every filter above matches on the old PostId.
            refreshedEntity.PostId = autoNumber;
        }
      
        #endregion
    }
}
