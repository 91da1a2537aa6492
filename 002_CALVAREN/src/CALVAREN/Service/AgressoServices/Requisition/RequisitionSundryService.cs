/*
 * Loads, maps and creates the sundry rows of a requisition for the "Requisition_Sundry" related
 * master file. Each row is keyed by client, the parent id as voucher_no, and the SequenceNo field.
 * RetrieveRelatedEntity finds or creates the row and sets RowAdded or RowExists.
 * MapToRelatedEntity then writes the keys and the name, place and zip code. Primary key checking
 * on "algaparonce" is turned off while rows are added or keys written, and turned back on before
 * entity actions.
 */
using Agresso.Interface.ProcurementAndSales.Requisition;
using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Requisition
{
    internal sealed class RequisitionSundryService : BaseMultipleRelationService<IRequisition, ReqSundryEntity>
    {
        internal RequisitionSundryService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region ***** Protected overriden methods *****

        protected override string RelatedMasterFileName
        {
            get { return "Requisition_Sundry"; }
        }

        /// <summary>
        /// A sundry row is found by its parent's Id together with its own SequenceNo, so one
        /// voucher can hold several sundry rows.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile masterFile)
        {
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, Client)
                .And()
                .AppendExpression("voucher_no", TempTableOperator.Equals, masterFile.Id)
                .And()
                .AppendExpression("sequence_no", TempTableOperator.Equals, masterFile.GetFieldValue<int>("SequenceNo"));
        }

        protected override IRow UseCaseAddRow(EntityBase entity)
        {
            // Checking stays off after the base adds the row; BeforeEntityAction turns it back on.
            CalvarenDataCarrier.PrimaryKeyOff("algaparonce");

            var row = base.UseCaseAddRow(entity);

            return row;
        }

        protected override void BeforeEntityAction(ReqSundryEntity entity)
        {
            CalvarenDataCarrier.PrimaryKeyOn("algaparonce");
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, ReqSundryEntity entity)
        {
            // The key columns are written while checking is off, and checking is turned on again
            // before the other fields are validated.
            CalvarenDataCarrier.PrimaryKeyOff("algaparonce");
            // int.Parse throws if the parent Id is not numeric.
            entity.VoucherNo = int.Parse(masterFile.ParentMasterFile.Id);
            entity.SequenceNo = masterFile.GetFieldValue<int>("SequenceNo");
            CalvarenDataCarrier.PrimaryKeyOn("algaparonce");

            SetAndValidateIfValueIsDifferent(entity, masterFile, "AparName", "apar_name");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Place", "place");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "ZipCode", "zip_code");

            base.MapToRelatedEntity(masterFile, entity);
        }

        protected override ReqSundryEntity RetrieveRelatedEntity(IRelatedMasterFile masterFile)
        {
            TempTableQuery tmpQry = GetFilterQuery(masterFile);
            ReqSundryEntity entity = RetrieveEntityFromDataCarrier(masterFile, tmpQry);

            if (entity != null)
            {
                // A NewRow found in the carrier was added earlier in this run, so it counts as
                // added; any other state means the row was already stored.
                if (entity.RowState == RowStateType.NewRow)
                {
                    RowAdded = true;
                }

                if (entity.RowState != RowStateType.NewRow)
                {
                    RowExists = true;
                }
            }
            else
            {
                // With no matching row, a new one is created and marked as added.
                entity = CreateRowAndRetrieveAsEntity();
                RowAdded = true;
            }

            return entity;
        }

        #endregion
    }
}
