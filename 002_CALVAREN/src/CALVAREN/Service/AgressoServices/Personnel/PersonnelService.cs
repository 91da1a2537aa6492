/*
 * Maps personnel master files onto PersonnelEntity rows in a data carrier, while
 * BaseMasterFileService drives the parse, map, autonumber and save steps through these overrides.
 * Mapping sets the resource id and its main-resource copy, the date from and the flexible fields,
 * then defaults the name. Supplier and contact relations go to helper services that share this
 * service's context and data carrier. Once an autonumbered id is assigned, it is written onto the
 * personnel row and onto the related rows that still carry the temporary id. Before saving, each
 * resource's beneficiary percentages must add up to 100.
 */
using Agresso.Interface.CoreServices;
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Personnel
{
    internal sealed class PersonnelService : BaseMasterFileService<IPersonnel, PersonnelEntity>
    {
        public PersonnelService(CalvarenServiceContext ctx) : base(ctx)
        {
        }

        /// <summary>
        /// Autonumbering draws ids for the resource_id column of the personnel table, with
        /// ResourceRelValueEntity as the relation type.
        /// </summary>
        protected override string AutoNumberEntityTable
        {
            get
            {
                return PersonnelEntity.EntityTable;
            }
        }

        protected override string AutoNumberField
        {
            get
            {
                return PersonnelEntity.EntityTable_resource_id;
            }
        }

        protected override Type AutoNumberRelationEntity => typeof(ResourceRelValueEntity);

        /// <summary>
        /// Each access builds a new instance over the current Ctx and CalvarenDataCarrier, so it
        /// works on whatever carrier is assigned when it is called.
        /// </summary>
        private PersonnelSupplierService PersonnelSupplierService => new PersonnelSupplierService(Ctx, CalvarenDataCarrier);

        private PersonnelContactService PersonnelContactService => new PersonnelContactService(Ctx, CalvarenDataCarrier);

        protected internal override bool AllowAutonumber => true;

        protected internal override FlexiFieldService<IPersonnel, PersonnelEntity> FlexiFieldService => new FlexiFieldService<IPersonnel, PersonnelEntity>(Ctx, CalvarenDataCarrier);

        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier);

        protected internal override IRelationService RelationService => new PersonnelRelationService(Ctx, CalvarenDataCarrier);

        /// <summary>
        /// Created through ObjectFactory on first use only, then reused for the life of this
        /// service.
        /// </summary>
        private Lazy<IPersonnelDefaulter> _personnelDefaulter = ObjectFactory.CreateInstanceLazy<IPersonnelDefaulter>();

        private IPersonnelDefaulter PersonnelDefaulter => _personnelDefaulter.Value;

        private Lazy<ISystemParameter> _systemParameter = ObjectFactory.CreateInstanceLazy<ISystemParameter>();

        private ISystemParameter SysParameter => _systemParameter.Value;

        private Lazy<IClientUseCase> _clientUseCase = ObjectFactory.CreateInstanceLazy<IClientUseCase>();

        private IClientUseCase ClientUseCase => _clientUseCase.Value;

        /// <summary>
        /// Holds the cached HS_EQUAL_ID parameter; null means it has not been read yet.
        /// </summary>
        private bool? LinkPersonnelObject;

        /// <summary>
        /// Reads the parameter once per service instance, for the request client and its system
        /// setup code; later calls return the cached value.
        /// </summary>
        private bool UseLinkedPersonnelObject()
        {
            if (LinkPersonnelObject == null)
            {
                var setupCode = ClientUseCase.GetSystemSetupCode(Agresso.Foundation.AppContext.Request.Client);
                LinkPersonnelObject = SysParameter.Get(
                                                     Agresso.Interface.Fundamentals.Constants.SysParameter.HS_EQUAL_ID,
                                                     Agresso.Foundation.AppContext.Request.Client,
                                                     setupCode,
                                                     out var error
                                                     );
            }
            return LinkPersonnelObject.Value;
        }

        protected internal override bool BeforeStartParsing()
        {
            // Resets the contact numbering to -1 before parsing starts; always returns true.
            PersonnelContactService.NextNo = -1;
            return true;
        }

        protected internal override void GetEmptyDataCarrier()
        {
            // With autonumbering on, one IdHeaderEntity row is added only when the table is empty,
            // so calling this again does not add a second header.
            CalvarenDataCarrier = UseCase.GetEmpty(Ctx.Client);
            if (HasAutoNumbering)
            {
                if (CalvarenDataCarrier.Count(IdHeaderEntity.EntityTable) < 1)
                {
                    CalvarenDataCarrier.CreateTable<IdHeaderEntity>().CreateEntity<IdHeaderEntity>(true).Attach();
                }
            }
        }

        protected internal override void CallCustomRelationServices(IMasterFile master, PersonnelEntity receiver)
        {
            // Supplier relations are set before contact relations.
            PersonnelSupplierService.SetRelations(master, receiver);
            PersonnelContactService.SetRelations(master, receiver);
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(PersonnelEntity));
            query.AddFilter("client", Ctx.Client);
            // Selects the client's personnel whose resource id matches the base class's id filter
            // by LIKE.
            query.AddFilter(PersonnelEntity.EntityTable_resource_id, BinOpType.Like, GetIdFilter());
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile master)
        {
            var tsQuery = new TempTableQuery();
            // Matches rows for this client whose resource id is LIKE the master file's id.
            return tsQuery.AppendExpression("client", TempTableOperator.Eq, Ctx.Client)
                    .And().AppendExpression(PersonnelEntity.EntityTable_resource_id, TempTableOperator.Like, master.Id)
                ;
        }

        protected internal override void MapToEntity(IMasterFile master, PersonnelEntity receiver)
        {
            base.MapToEntity(master, receiver);
            // On update, a changed part-time percentage only adds a message to the context; it
            // does not stop the mapping.
            if (master.Operation == Operation.Update)
            {
                if (master.FieldExists("ParttimePct", true))
                {
                    var masterParttimePct = master.GetFieldValue<double>("ParttimePct");
                    if (receiver.ParttimePct != masterParttimePct)
                    {
                        Ctx.AddMessage($"Personnel {master.Id}: Field \"Part-time %\" must be updated using the \"Personnel Rates\" screen aswell");
                    }
                }
            }
            receiver.ResourceId = master.GetFieldValue<string>("ResourceId");
            // The main resource id always mirrors the resource id taken from the master file.
            receiver.MainResId = receiver.ResourceId;
            ValidateField(receiver, master, "main_res_id", "");

            // With autonumbering, the resource id is replaced later by
            // SetAutonumberIdOnMainAndRelatedEntities, so it is not checked here.
            if (!HasAutoNumbering)
            {
                SetAndValidateIfValueIsDifferent(receiver, master, "ResourceId", PersonnelEntity.EntityTable_resource_id);
            }
            MapEntityFromMasterFile(receiver, master);
            SetAndValidateIfValueIsDifferent(receiver, master, "DateFrom", PersonnelEntity.EntityTable_date_from);

            // Runs last so the name default sees every field mapped above.
            PersonnelDefaulter.DefaultNameField(Ctx.Client, "name", receiver);
        }

        protected override void SetAutonumberIdOnMainAndRelatedEntities(PersonnelEntity personnelEntity, string autonumberedId, IMasterFile master)
        {
            var supplierId = master.GetFieldValue<string>("SupplierId");
            // Single quotes are doubled so the id fits in the filter literal; for example AB'C
            // becomes 'AB''C'. A null supplier id gives an empty literal.
            var supplier = CalvarenDataCarrier.SelectOne<SupplierEntity>($"{SupplierEntity.EntityTable_apar_id} = '{supplierId?.Replace("'", "''")}'");
            // The supplier id takes the new id when HS_EQUAL_ID is set, or when the carrier's
            // supplier has the same id as the personnel's resource id.
            if (UseLinkedPersonnelObject() || (supplier != null && personnelEntity.ResourceId == supplier.SupplierID))
            {
                personnelEntity.SupplierId = autonumberedId;
                if (supplier != null)
                {
                    supplier.SupplierID = autonumberedId;
                }
            }

            // A relation value that points back at this master's own attribute and id is renamed
            // too; every row's ResourceId becomes the new id.
            foreach (var resourceRelValueEntity in personnelEntity.Details<ResourceRelValueEntity>())
            {
                if (resourceRelValueEntity.RelAttrId == master.AttributeId && resourceRelValueEntity.RelValue == master.Id)
                {
                    resourceRelValueEntity.RelValue = autonumberedId;
                }
                resourceRelValueEntity.ResourceId = autonumberedId;
            }

            foreach (var employmentEntity in personnelEntity.Details<EmploymentEntity>())
            {
                employmentEntity.ResourceId = autonumberedId;
                foreach (var employmentRelValueEntity in employmentEntity.Details<EmploymentRelValueEntity>())
                {
                    employmentRelValueEntity.ResourceId = autonumberedId;
                }
            }

            var carrier = personnelEntity.GetDataCarrier();
            // Relatives and document index values are matched on the old ResourceId, so these
            // loops must run before the personnel row's id is overwritten below.
            foreach (var row in carrier.GetEntities<RelativesEntity>().Where(x => x.ResourceId == personnelEntity.ResourceId))
            {
                row.ResourceId = autonumberedId;
            }

            //save uploaded attachments avaible to archive
            foreach (var attachment in carrier.GetEntities<DocIndexValueEntity>().Where(x => x.IndexValue == personnelEntity.ResourceId))
            {
                attachment.IndexValue = autonumberedId;
            }

            personnelEntity.ResourceId = autonumberedId;
            personnelEntity.MainResId = autonumberedId;
        }

        protected internal override bool BeforeSave()
        {
            // Only beneficiary rows count, grouped per resource; for example 60 and 30 give a
            // total of 90 and an error for that resource.
            var beneficiaries = CalvarenDataCarrier.GetEntities<RelativesEntity>().Where(x => x.IsBeneficiary);
            foreach (var resourceGroup in beneficiaries.GroupBy(x => x.ResourceId))
            {
                var totalSum = resourceGroup.Sum(x => x.Percentage);
                if (totalSum != 100)
                {
                    Ctx.AddError($"Resource {resourceGroup.Key}. It's beneficiary contacts percentage must sum 100%. Current: {totalSum}%");
                }
            }
            // Returns false if the base check fails or if the context holds any error, including
            // one added before this method.
            return base.BeforeSave() && !Ctx.HasErrors();
        }

        protected internal override bool PostSave(bool insertCalled)
        {
            // The contact autonumber is updated only when rows were inserted.
            if (insertCalled)
            {
                PersonnelContactService.UpdateLastContactIdAutonumber();
            }
            return base.PostSave(insertCalled);
        }
    }
}
