/*
 * Maps each related master file onto an employment relation value row belonging to the employment
 * row currently being processed. GetFilterQuery builds the lookup key, and the key depends on
 * whether that parent row was created in this run. RetrieveRelatedEntity uses that key to find a
 * matching row in the data carrier, or creates a new row when none matches. MapToRelatedEntity
 * then copies the parent's keys and the relation fields, runs the base mapping and validations,
 * and packs the flag properties into Bflag.
 */
using Agresso.Foundation.Queries;
using System;
using Agresso.Meta;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using Agresso.Foundation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PersonnelEmployment
{
    /*DocUid="360722df-f9d8-4749-905f-98bf3b366932"*/
    internal sealed partial class PersonnelEmploymentRelationService : BaseMultipleRelationService<IEmployment, EmploymentRelValueEntity>
    {
        internal PersonnelEmploymentRelationService(CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "_Relation";

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // A new parent's relation rows are tagged by PersonnelEmploymentService.MapToEntity
            // with original_sequence_ref, which holds the incoming SequenceRef, so they are
            // matched on that tag plus rel_attr_id.
            if (CurrentParentEntity.RowState == RowStateType.Created)
                return new TempTableQuery()
                    .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                    .And().AppendExpression("original_sequence_ref", TempTableOperator.Equals, relatedMasterFile.Id)
                    .And().AppendExpression("rel_attr_id", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("RelAttrId"));

            // An existing parent's rows are matched on the stored sequence_ref and the master
            // file's SequenceNo.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                .And().AppendExpression("sequence_ref", TempTableOperator.Equals, relatedMasterFile.Id)
                .And().AppendExpression("sequence_no", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<int>("SequenceNo"));
        }

        protected override EmploymentRelValueEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
        {
            var filterQuery = GetFilterQuery(relatedMasterFile);

            var emp = RetrieveEntityFromDataCarrier(relatedMasterFile, filterQuery);
            // RowExists is set to true only when a matching row already exists; a missing row is
            // created instead.
            if (emp == null)
            {
                emp = CreateRowAndRetrieveAsEntity();
            }
            else
                RowExists = true;
            return emp;
        }

        protected override void BeforeEntityAction(EmploymentRelValueEntity entity)
        {
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile,
            EmploymentRelValueEntity relValueEntity)
        {
            // SequenceRef is removed from the master file before the base mapping runs, because
            // the value is taken from the parent row on the next line.
            RemoveField(relatedMasterFile, "SequenceRef", false);

            relValueEntity.SequenceRef = CurrentParentEntity.GetInt("sequence_ref");
            relValueEntity.PostId = CurrentParentEntity.GetString("post_id");
            relValueEntity.ResourceId = CurrentParentEntity.GetString("resource_id");
            relValueEntity.RelAttrId = relatedMasterFile.GetFieldValue<string>("RelAttrId");
            relValueEntity.SequenceNo = relatedMasterFile.GetFieldValue<int>("SequenceNo");

            // post_id is validated before the base mapping, whereas date_from is validated after
            // it, once the master file fields have been applied.
            ValidateField(relValueEntity, relatedMasterFile, "post_id", "Position");

            base.MapToRelatedEntity(relatedMasterFile, relValueEntity);
            ValidateField(relValueEntity, relatedMasterFile, "date_from", "Date from");


            SetDefaultRelationBFlags(relValueEntity);
        }

        /// <summary>
        /// Each SetBit call takes the previous result, so all five flags accumulate on one Bflag
        /// value; for example, if Bflag starts at zero and SetBit sets a bit for a true value,
        /// DefaultRelation and BFlag2 being true give 128 + 2 = 130.
        /// </summary>
        private static void SetDefaultRelationBFlags(EmploymentRelValueEntity relValueEntity)
        {
            // Setting BFlags
            relValueEntity.Bflag = BFlagConverter.SetBit(relValueEntity.Bflag,
                128, relValueEntity.DefaultRelation);
            relValueEntity.Bflag = BFlagConverter.SetBit(relValueEntity.Bflag,
                1, relValueEntity.BFlag1);
            relValueEntity.Bflag = BFlagConverter.SetBit(relValueEntity.Bflag,
                2, relValueEntity.BFlag2);
            relValueEntity.Bflag = BFlagConverter.SetBit(relValueEntity.Bflag,
                4, relValueEntity.BFlag3);
            relValueEntity.Bflag = BFlagConverter.SetBit(relValueEntity.Bflag,
                8, relValueEntity.BFlag4);
        }
    }
}
