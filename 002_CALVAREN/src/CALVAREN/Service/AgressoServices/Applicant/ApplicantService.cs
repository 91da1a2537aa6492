/*
 * Maps applicant master files onto applicant entities identified by client and applicant, using
 * flexi-field, address and relation services. New applicants take autonumbered ids from the
 * "applicant" field of the "apsapplicant" table. When the autonumber id is assigned, it is copied
 * into relation details and into document index values that still hold the old id. The entity's
 * own Applicant field is changed only after that copy.
 */
using System.Linq;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Definition.Structures;
using Agresso.Foundation;
using CALVAREN.Service.Base;
using Agresso.Interface.HRMS.Applicant;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.DocArchive;
using CALVAREN.Service.AgressoServices.Shared;


namespace CALVAREN.Service.AgressoServices.Applicant
{
    internal sealed class ApplicantService : BaseMasterFileService<IApplicant, ApplicantEntity>
    {
        internal ApplicantService(CalvarenServiceContext ctx) : base(ctx) { }

        protected internal override FlexiFieldService<IApplicant, ApplicantEntity> FlexiFieldService => new FlexiFieldService<IApplicant, ApplicantEntity>(Ctx, CalvarenDataCarrier);
        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier, null);
        protected internal override IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);

        protected override string AutoNumberEntityTable => "apsapplicant";
        protected override string AutoNumberField => "applicant";


        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(ApplicantEntity));
            query.AddFilter("client", Client);
            // GetIdFilter is called with no name here, while AccountService passes "Account" and
            // "PeriodFrom". The applicant column is matched on its own.
            query.AddFilter("applicant", BinOpType.Equal, GetIdFilter());
            return query;
        }

        protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new Agresso.Meta.TempTableQuery()
                .AppendExpression("client", Agresso.Meta.TempTableOperator.Equal, Client).And()
                .AppendExpression("applicant", Agresso.Meta.TempTableOperator.Equal, masterFile.Id);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, ApplicantEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Applicant", "applicant");
            // Each mapped applicant gets sequence number 0 before the remaining master-file fields
            // are copied.
            entity.SequenceNo = 0;
            MapEntityFromMasterFile(entity, masterFile);
        }

        /// <summary>
        /// Document index values are found by comparing them with the current entity.Applicant, so
        /// Applicant must be replaced last. For example, with Applicant "X" and autonumberId "42",
        /// index values equal to "X" become "42". If Applicant were set first, nothing would match.
        /// </summary>
        protected override void SetAutonumberIdOnMainAndRelatedEntities(ApplicantEntity entity, string autonumberId, IMasterFile masterFile)
        {
            foreach(var r in entity.Details<RelValueEntity>())
            {
                // RelValue is replaced only where the attribute and value point back to this
                // master file. AttValFrom, AttValTo and AttValue are overwritten on every relation
                // detail.
                if (r.RelAttrId == masterFile.AttributeId && r.RelValue == masterFile.Id)
                    r.RelValue = autonumberId;
                r.AttValFrom = autonumberId;
                r.AttValTo = autonumberId;
                r.AttValue = autonumberId;
            }
            // Index values are taken from the whole data carrier, not just this entity's details,
            // so any entity holding the old applicant id is updated.
            foreach(var di in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(dic => dic.IndexValue == entity.Applicant))
            {
                di.IndexValue = autonumberId;
            }
            entity.Applicant = autonumberId;
        }
    }
}
