/*
 * Saves a payment-and-deduction register record through the base master-file service and handles
 * the rows related to it. BeforeSave moves every staged aprpdrel entity out of the shared
 * CalvarenDataCarrier into a private carrier and clears that table from the shared one. PostSave
 * then inserts the new ones with one SQL INSERT each, but only when it is told the register was
 * found. CallCustomRelationServices runs the limit, transfer-from and transfer-to relation
 * services, each built fresh over the same context and shared data carrier. Both transfer services
 * store into aprpdrel with pd and pd_rel in opposite roles.
 */
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Payroll;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.PaymentAndDeduction;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PaymentAndDeduction
{
    #region Main Service

    internal sealed class
        PaymentAndDeductionService : BaseMasterFileService<IPDRegister, PDRegisterEntity>
    {
        /// <summary>
        /// Holds the aprpdrel entities between BeforeSave and PostSave, so they are out of the
        /// shared carrier while the base save runs.
        /// </summary>
        private readonly DataCarrier _saveDataCarrier = new DataCarrier();

        public PaymentAndDeductionService(CalvarenServiceContext context) : base(context)
        {
        }

        /// <summary>
        /// Each call builds a new relation service. All three share this service's context and
        /// CalvarenDataCarrier, so the entities they stage land in the carrier that BeforeSave
        /// splits.
        /// </summary>
        private PaymentAndDeductionLimitService GetLimitRelationService()
        {
            return new PaymentAndDeductionLimitService(this.Ctx, this.CalvarenDataCarrier);
        }

        private PaymentAndDeductionTransferFromService GetTransferFromRelationService()
        {
            return new PaymentAndDeductionTransferFromService(this.Ctx, this.CalvarenDataCarrier);
        }

        private PaymentAndDeductionTransferToService GetTransferToRelationService()
        {
            return new PaymentAndDeductionTransferToService(this.Ctx, this.CalvarenDataCarrier);
        }

        protected internal override bool BeforeSave()
        {
            // Clearing first keeps rows from an earlier save from being inserted a second time by
            // PostSave.
            this._saveDataCarrier.Clear();
            // The copy has to happen before the next line clears aprpdrel in the shared carrier,
            // or the staged rows would be lost.
            this._saveDataCarrier.Merge(this.CalvarenDataCarrier, "aprpdrel");
            this.CalvarenDataCarrier.Clear("aprpdrel");
            return base.BeforeSave();
        }
        
        protected internal override bool PostSave(bool aRegisterFound)
        {
            // When the register is not found, the staged rows are not written; they stay here
            // until the next BeforeSave clears them.
            if (aRegisterFound)
            {
                InsertPdElements(_saveDataCarrier.GetEntities<PdrelEntity>().ToArray());
            }

            return base.PostSave(aRegisterFound);
        }
        
        /// <summary>
        /// the built-in method on rowlist doesnt work until it's better researched
        /// </summary>
        private void InsertPdElements(PdrelEntity[] entities)
        {
            // Only rows in the New state are inserted, so modified or deleted relation rows are
            // not written by this method. Each row gets its own statement and Execute call.
            foreach (var pdrelEntity in entities.Where(x => x.RowState == RowStateType.New))
            {
                var query = (Sql)@"INSERT INTO aprpdrel ";
                query.Append(" (client, last_update, pd, pd_rel, user_id) ");
                query.Append(" VALUES ");
                query.Append(" (@client, @last_update, @pd, @pd_rel, @user_id)");

                // Values are bound through the Sql indexer, keyed by the entity's column names,
                // rather than being put into the query text.
                query[PdrelEntityBase.ColumnNames.Client] = pdrelEntity.Client;
                query[PdrelEntityBase.ColumnNames.LastUpdate] = pdrelEntity.LastUpdate;
                query[PdrelEntityBase.ColumnNames.Pd] = pdrelEntity.Pd;
                query[PdrelEntityBase.ColumnNames.PdRel] = pdrelEntity.PdRel;
                query[PdrelEntityBase.ColumnNames.UserId] = pdrelEntity.UserId;

                DatabaseContext.Current.Execute(query);
            }
        }

        protected internal override void CallCustomRelationServices(IMasterFile aMainMasterFile,
            PDRegisterEntity savedEntity)
        {
            // Runs the limit, transfer-from and transfer-to services in that order, each given the
            // same master file and saved entity.
            GetLimitRelationService().SetRelations(aMainMasterFile, savedEntity);
            GetTransferFromRelationService().SetRelations(aMainMasterFile, savedEntity);
            GetTransferToRelationService().SetRelations(aMainMasterFile, savedEntity);
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(PDRegisterEntity));
            query.AddFilter(PDRegisterEntity.ColumnNames.Client, Client);
            // The register is selected by client and by the pd that the base class's id filter
            // gives.
            query.AddFilter(PDRegisterEntity.ColumnNames.Pd, BinOpType.Eq, GetIdFilter());
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile aMainMasterFile)
        {
            // Matches one register, the one with this client and a pd equal to the master file's
            // Id.
            return new TempTableQuery()
                .AppendExpression(PDRegisterEntity.ColumnNames.Client, TempTableOperator.Eq, Client)
                .And()
                .AppendExpression(PDRegisterEntity.ColumnNames.Pd, TempTableOperator.Eq, aMainMasterFile.Id);
        }

        protected internal override void MapToEntity(IMasterFile aMasterFile, PDRegisterEntity basicEntity)
        {
            base.MapToEntity(aMasterFile, basicEntity);
            // Pd is copied on every operation, but it is validated only on insert.
            basicEntity.Pd = aMasterFile.GetFieldValue<string>("Pd");

            if (aMasterFile.Operation == Operation.Insert)
            {
                ValidateField(basicEntity, aMasterFile, PDRegisterEntity.ColumnNames.Pd, aMasterFile.GetFieldDisplayName("Pd"));
            }
            
            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "PdType", PDRegisterEntity.ColumnNames.PdType);

            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "Account", PDRegisterEntity.ColumnNames.Account);

            // Maps four fields for each of the seven dimensions, 28 calls in all. For example, I =
            // 3 maps Dim3Flag to dim_3_flag, Dim3 to dim_3, Dim3Flag2 to dim_3_flag2 and Dim32 to
            // dim_32.
            for (var I = 1; I <= 7; I++)
            {
                SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, $"Dim{I}Flag", $"dim_{I}_flag");
                SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, $"Dim{I}", $"dim_{I}");
                SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, $"Dim{I}Flag2", $"dim_{I}_flag2");
                SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, $"Dim{I}2", $"dim_{I}2");
            }

            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "TaxCode", "tax_code");
            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "TaxSystem", "tax_system");

            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "SupplierId", "supplier_id");
            // Runs after all the explicit field mappings above.
            MapEntityFromMasterFile(basicEntity, aMasterFile);
        }
    }

    #endregion

    #region relations service

    /// <summary>
    /// Relations
    ///     1. Limit
    ///     2. Transfer from (saved in aprpdrel)
    ///     3. Transfer to (saved in aprpdrel)
    /// </summary>
    internal sealed class PaymentAndDeductionTransferFromService :
        BaseMultipleRelationService<IPDRegister, PdrelEntity>
    {
        internal PaymentAndDeductionTransferFromService(CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <summary>
        /// The name of the related master file whose rows this service saves.
        /// </summary>
        protected override string RelatedMasterFileName => "TransferFrom";

        /// <summary>
        /// In a transfer-from row, the parent register is stored in pd_rel and the row's own Pd
        /// field is stored in pd. The filter finds one aprpdrel row by client plus that pair.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile aRelationMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression(PdrelEntity.ColumnNames.Client, TempTableOperator.Eq, Ctx.Client)
                .And()
                .AppendExpression(PdrelEntity.ColumnNames.PdRel, TempTableOperator.Eq, aRelationMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression(PdrelEntity.ColumnNames.Pd, TempTableOperator.Eq, aRelationMasterFile.GetFieldValue<string>("Pd"));
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relationMasterFile, PdrelEntity entityToSave)
        {
            // Keys are set only on added rows, so existing rows keep their stored pd and pd_rel.
            // Example: with parent Id A and a row Pd of B, the result is pd B and pd_rel A.
            if (RowAdded)
            {
                entityToSave.PdRel = relationMasterFile.ParentMasterFile.Id;
                entityToSave.Pd = relationMasterFile.GetFieldValue<string>("Pd");
            }
        }
    }
    
    /// <summary>
    /// Mirrors the transfer-from service with the roles reversed: the parent register goes into pd
    /// and the row's PdRel field goes into pd_rel.
    /// </summary>
    internal sealed class PaymentAndDeductionTransferToService :
        BaseMultipleRelationService<IPDRegister, PdrelEntity>
    {
        internal PaymentAndDeductionTransferToService(CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "TransferTo";

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile aRelationMasterFile)
        {
            // Finds one aprpdrel row by client, pd equal to the parent Id, and pd_rel taken from
            // the row.
            return new TempTableQuery()
                .AppendExpression(PdrelEntity.ColumnNames.Client, TempTableOperator.Eq, Ctx.Client)
                .And()
                .AppendExpression(PdrelEntity.ColumnNames.Pd, TempTableOperator.Eq, aRelationMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression(PdrelEntity.ColumnNames.PdRel, TempTableOperator.Eq, aRelationMasterFile.GetFieldValue<string>("PdRel")); }

        protected override void MapToRelatedEntity(IRelatedMasterFile relationMasterFile, PdrelEntity entityToSave)
        {
            // Example: with parent Id A and a row PdRel of B, an added row gets pd A and pd_rel B;
            // existing rows are left as they are.
            if (RowAdded)
            {
                entityToSave.Pd = relationMasterFile.ParentMasterFile.Id;
                entityToSave.PdRel = relationMasterFile.GetFieldValue<string>("PdRel");
            }
        }
    }

    #endregion

}
