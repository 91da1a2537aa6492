/*
 * Maps a project master file onto a ProjectEntity and keeps its related records in step with it.
 * The overridden members are hooks that BaseMasterFileService calls. They build client- and
 * project-scoped queries, copy and validate project fields, and hand activities, work orders,
 * connections, invoice info and milestones to per-relation services. When auto numbering assigns
 * the real id, every place that still holds the provisional id is rewritten, on the project and on
 * its details.
 */
using Agresso.Interface.CommitmentAccounting;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Interface.HRMS.Position;
using Agresso.Interface.PCB.Project;
using CALVAREN.Common;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Project
{
    /// <summary>
    /// Provides services relating to syncronising <see cref="IProject"/> with other Agresso data.
    /// </summary>
    internal sealed class ProjectService : BaseMasterFileService<IProject, ProjectEntity>
    {
        internal ProjectService(CalvarenServiceContext ctx) : base(ctx) { }

        /// <inheritdoc/>
        protected override string AutoNumberEntityTable => "atsproject";

        /// <inheritdoc/>
        protected override string AutoNumberField => "project";

        /// <summary>
        /// Each read of these properties builds a new service over the same Ctx and
        /// CalvarenDataCarrier. No relation service state survives between calls, but all of them
        /// work on the shared data carrier.
        /// </summary>
        private ProjectActivityService ProjectActivityService => new ProjectActivityService(Ctx, CalvarenDataCarrier);
        private ProjectWorkOrderService ProjectWorkOrderService => new ProjectWorkOrderService(Ctx, CalvarenDataCarrier);
        private ProjectConnectionService ProjectConnectionService => new ProjectConnectionService(Ctx, CalvarenDataCarrier);
        private ProjectInvoiceService ProjectInvoiceService => new ProjectInvoiceService(Ctx, CalvarenDataCarrier);
        private ProjectMilestoneService ProjectMilestoneService => new ProjectMilestoneService(Ctx, CalvarenDataCarrier);
        /// <summary>
        /// FlexiFieldService
        /// </summary>
        protected internal override FlexiFieldService<IProject, ProjectEntity> FlexiFieldService => new FlexiFieldService<IProject, ProjectEntity>(Ctx, CalvarenDataCarrier);

        /// <summary>
        /// Gets an instance of the AddressService class.
        /// </summary>
        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier);

        /// <summary>
        /// Gets an instance of the RelationService class.
        /// </summary>
        protected internal override IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);

        /// <summary>
        /// Indicates whether the service allows auto numbering for the project field.
        /// </summary>
        protected internal override bool AllowAutonumber => false;

        /// <summary>
        /// Calls additional services for relations modification.
        /// </summary>
        /// <param name="masterFile">The project from CALVAREN.</param>
        /// <param name="entity">The project entity from Agresso.</param>
        protected internal override void CallCustomRelationServices(IMasterFile masterFile, ProjectEntity entity)
        {
            // The relation services run in this fixed order, and each one works on the same
            // masterFile and entity.
            ProjectActivityService.SetRelations(masterFile, entity);
            ProjectWorkOrderService.SetRelations(masterFile, entity);
            ProjectConnectionService.SetRelations(masterFile, entity);
            ProjectInvoiceService.SetRelations(masterFile, entity);
            ProjectMilestoneService.SetRelations(masterFile, entity);
        }

        /// <inheritdoc />
        protected internal override EntityQuery GetSelectQuery()
        {
            var select = new EntityQuery(typeof(ProjectEntity));
            // Rows are limited to the current client first, so a project id shared across clients
            // cannot match another client's project.
            select.AddFilter("client", Client);

            // The project filter uses the id filter supplied by the base class, combined with the
            // client filter above.
            select.AddFilter("project", BinOpType.EqualTo, GetIdFilter());

            return select;
        }

        /// <summary>
        /// Gets a <see cref="Agresso.Meta.TempTableQuery"/> to filter on the current project identity.
        /// </summary>
        /// <param name="masterFile">The project from CALVAREN.</param>
        /// <returns>A query to filter on the project identity.</returns>
        protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // This filter matches exactly one project: the current client's project whose id
            // equals masterFile.Id.
            var filter = new Agresso.Meta.TempTableQuery()
                .AppendExpression("client", Agresso.Meta.TempTableOperator.EqualTo, Client)
                .And()
                .AppendExpression("project", Agresso.Meta.TempTableOperator.EqualTo, masterFile.Id);
            return filter;
        }

        /// <inheritdoc />
        protected override string HandleAutonumberingId(IMasterFile masterFile)
        {
            // A head project that points at the project itself would otherwise keep the
            // provisional id.
            var headProjectFieldValue = masterFile.Fields.FirstOrDefault((IField x) => x.FieldName == "HeadProject");
            if (headProjectFieldValue != null && headProjectFieldValue.Value == masterFile.Id)
            {
                // The self-reference is replaced by the "[NEW]" title text, with "[NEW]" as the
                // fallback, before the base class handles the id.
                headProjectFieldValue.Value = Agresso.Foundation.AppContext.Titles.GetTitle(44922, "[NEW]");
            }
            return base.HandleAutonumberingId(masterFile);
        }

        /// <summary>
        /// Maps the SYNCMFL project to the db format.
        /// </summary>
        /// <param name="masterFile">The project representation used by SYNCMFL</param>
        /// <param name="entity">The project representation used by the db.</param>
        protected internal override void MapToEntity(IMasterFile masterFile, ProjectEntity entity)
        {
            // The base mapping runs first, so the project-specific assignments below overwrite
            // anything it set for the same columns.
            base.MapToEntity(masterFile, entity);

            entity.Project = masterFile.GetFieldValue<string>("Project");

            if (masterFile.Operation == Operation.Insert)
            {
                // With auto numbering the id is assigned later, so the project field is only
                // validated on insert when no auto numbering applies.
                if (!HasAutoNumbering)
                {
                    ValidateField(entity, masterFile, "project", masterFile.GetFieldDisplayName("Project"));
                }
            }

            if (masterFile.FieldExists("InvFlag"))
            {
                // InvFlag is applied only when the master file supplies it, and the field is
                // removed from the master file once it has been mapped.
                SetAndValidateIfValueIsDifferent(entity, masterFile, "InvFlag", "inv_flag");
                RemoveField(masterFile, "InvFlag", false);
            }

            SetAndValidateIfValueIsDifferent(entity, masterFile, "UnitId", "unit_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "CustomerId", "customer_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Currency", "currency");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "CurType", "cur_type");
            if (masterFile.FieldExists("InvAttrId"))
            {
                SetAndValidateIfValueIsDifferent(entity, masterFile, "InvAttrId", "inv_attr_id");
            }
            else
            {
                // Validating the invoice level can also change InvoiceCode and InvStatus. Both are
                // saved and restored so that the fallback validation leaves them as they were.
                var invoiceCode = entity.InvoiceCode;
                var invStatus = entity.InvStatus;
                ValidateField(entity, masterFile, "inv_attr_id", "Invoice Level");
                entity.InvoiceCode = invoiceCode;
                entity.InvStatus = invStatus;
            }

            // InvoiceCode is mapped after the invoice level block, so a value sent in the master
            // file wins over the restored one.
            SetAndValidateIfValueIsDifferent(entity, masterFile, "InvoiceCode", "invoice_code");

            MapEntityFromMasterFile(entity, masterFile, "Project", "HeadProject");
        }

        /// <inheritdoc />
        protected override void SetAutonumberIdOnMainAndRelatedEntities(ProjectEntity entity, string id, IMasterFile masterFile)
        {
            foreach (var rv in entity.Details<RelValueEntity>())
            {
                // RelValue is replaced only when the relation uses the master file's attribute and
                // still holds the provisional id. Relation values that point at other ids are left
                // alone.
                if (rv.RelAttrId == masterFile.AttributeId)
                {
                    if (rv.RelValue == masterFile.Id)
                    {
                        rv.RelValue = id;
                    }
                }

                // The attribute value fields of every relation value are set to the new id,
                // whatever its attribute.
                rv.AttValFrom = id;
                rv.AttValTo = id;
                rv.AttValue = id;
            }

            // Overwrite all project Ids
            foreach (var wo in entity.Details<WorkOrderEntity>())
            {
                // Every work order, invoice info row, milestone, connection and activity is moved
                // to the new id, so none of them keeps pointing at the provisional project.
                wo.Project = id;
            }

            foreach (var invInfo in entity.Details<InvinfoEntity>())
            {
                invInfo.DimValue = id;
            }

            foreach (var ms in entity.Details<MilestoneEntity>())
            {
                ms.DimValue = id;
            }

            foreach (var connect in entity.Details<ConnectEntity>())
            {
                connect.Project = id;
            }

            //Activities
            foreach (var activity in entity.Details<ActivityEntity>())
            {
                activity.Project = id;
            }
            //doc Index
            var projectDocIndexValues = entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(dev => dev.IndexValue == entity.Project);
            foreach (var documentIdx in projectDocIndexValues)
            {
                documentIdx.IndexValue = id; // This will change the value even if the IndexId is not for Project
            }
            // This checks for a self-referencing head project while Project still holds the old
            // value. For example, Project "[NEW]" and HeadProject "[NEW]" with id "P100" both
            // become "P100". A head project pointing at a different project stays unchanged.
            if (entity.HeadProject == entity.Project)
            {
                entity.HeadProject = id;
            }
            // The project id is set last because the steps above compare against its provisional
            // value.
            entity.Project = id;
        }
    }
}
