using Agresso.Interface.CommitmentAccounting;
using System;
using System.Data;
using System.Linq;

using Agresso.Interface.AccountingStructure;
using Agresso.Interface.Fundamentals;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Interface.ProcurementAndSales.Requisition;
using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

using BinOpType = Agresso.Foundation.BinOpType;
using EntityQuery = Agresso.Foundation.EntityQuery;
using ObjectFactory = Agresso.Foundation.ObjectFactory;

namespace CALVAREN.Service.AgressoServices.Requisition
{
    internal sealed class RequisitionService : BaseMasterFileService<IRequisition, ReqHeaderEntity>
    {
        internal RequisitionService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        #region ***** Fields *****

        internal const string ProductsAmountSet = "ProductsAmountSet";

        #endregion

        #region ***** Protected internal methods *****

        protected internal override void CallCustomRelationServices(IMasterFile masterFile, ReqHeaderEntity entity)
        {
            // Call the relation services "manually"
            GetDetailService().SetRelations(masterFile, entity);
            GetTransDetailService().SetRelations(masterFile, entity);
            GetSundryService().SetRelations(masterFile, entity);
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, Client)
                .And()
                .AppendExpression("order_id", TempTableOperator.Equals, masterFile.Id);
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            EntityQuery qry = new EntityQuery(typeof(ReqHeaderEntity));

            qry.AddFilter("client", Client);
            qry.AddFilter("order_id", BinOpType.IsEqualTo, GetIdFilter());

            return qry;
        }

        protected internal override bool BeforeSave()
        {
            // store the old calvaren id
            CalvarenDataCarrier.GetTable<ReqHeaderEntity>().AddColumn("old_calvaren_id", typeof(int));

            IRow req = null;

            // Every header row gets old_calvaren_id, the incoming order_id, so JustAfterSave can find
            // the row again once order_id has been replaced on save.
            foreach (IRow row in CalvarenDataCarrier.GetRows("aporeqheader"))
            {
                req = row;

                RowStateType state = req.RowState;

                req.SetInt("old_calvaren_id", req.GetInt("order_id"));

                // Only rows that were unchanged before old_calvaren_id was written get AcceptChanges.
                // This keeps the helper column from making them look edited. Added or updated rows
                // keep their state.
                if (state != RowStateType.UnchangedRow)
                {
                    continue;
                }

                req.AcceptChanges();
            }

            string errorMessage;
            int resultCode;

            // Saving is blocked only when all three conditions hold: new funds checking is
            // enabled, the simple check fails, and the configured action is "2". Any other action
            // lets the save go ahead even if the check fails.
            if (GetFundChecking().IsNewFundsCheckingEnabled(Ctx.Client, GetCommitmentController().ElementType) &&
                !GetFundChecking().SimpleCheckTransactions(Ctx.Client, CalvarenDataCarrier, GetCommitmentController(), out errorMessage, out resultCode) &&
                GetFundsCheckAction().GetFundsCheckingAction<ReqTransDetailEntity>(CalvarenDataCarrier) == "2")
            {
                Ctx.AddError($"OrderId: {CalvarenDataCarrier.Get<ReqHeaderEntity>()?.OrderId}, {errorMessage}");

                return false;

            }

            return base.BeforeSave();
        }

        protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, ReqHeaderEntity entity)
        {
            base.BeforeHandleMasterfile(masterFile, entity);

            // An inserted requisition starts with id "0", so the real order number comes from the
            // save.
            if (masterFile.Operation == Operation.Insert)
            {
                masterFile.SetNewId("0");
            }
        }

        protected internal override void JustAfterSave(bool success)
        {
            // On a failed save, ids and archive indexes stay untouched.
            if (!success) return;

            // Iterate all master files with a relation to DocumentArchive.
            const string docArchiveName = "DocumentArchive";
            const string docArchiveIndex = "index_value";

            foreach (var masterFile in Ctx.MasterFiles.Where(m => m.RelatedMasterFiles.Any(r => r.MasterFileName == docArchiveName)))
            {
                // The header row is found by the id the master file arrived with, because order_id
                // has been renumbered by the save. This assumes one header per id; SelectOne
                // returning null here would fail on GetInt.
                var row1 = CalvarenDataCarrier.SelectOne("aporeqheader", "old_calvaren_id = " + masterFile.Id);
                var newOrderId = row1.GetInt("order_id");
                var orderIdText = newOrderId.ToString();

                // The archive index still holds the old master-file id as text, so it is matched
                // with a quoted string comparison.
                var row2 = CalvarenDataCarrier.SelectOne("adsVIRTUALindexvalue", docArchiveIndex + " = '" + masterFile.Id + "'");

                // Master files whose archive index row is not in the carrier keep their id and are
                // left unchanged.
                if (row2 == null)
                {
                    continue;
                }

                // When saving requisitions *without* using an ActionService we need to handle
                // relations to DocumentArchive like this (i.e. updating CALVAREN Id based on the changed order_id).
                masterFile.SetNewId(orderIdText);

                // with docarchive, this record will nolonger exist after saving the record, change into the new value to update the archiving
                row2.SetString(docArchiveIndex, orderIdText);
            }
        }

        #endregion

        #region ***** Private methods *****

        private static IFundChecking GetFundChecking()
        {
            return ObjectFactory.CreateInstance<IFundCheckingFactory>().Create<ReqTransDetailEntity>();
        }

        private static IFundsCheckAction GetFundsCheckAction()
        {
            return ObjectFactory.CreateInstance<IFundsCheckAction>();
        }

        private static ICommitmentController GetCommitmentController()
        {
            return (ICommitmentController)ObjectFactory.CreateInstance<IRequisitionCommitmentController>();
        }

        private RequisitionDetailService GetDetailService()
        {
            return new RequisitionDetailService(Ctx, CalvarenDataCarrier);
        }

        private RequisitionSundryService GetSundryService()
        {
            return new RequisitionSundryService(Ctx, CalvarenDataCarrier);
        }

        private RequisitionTransDetailService GetTransDetailService()
        {
            return new RequisitionTransDetailService(Ctx, CalvarenDataCarrier);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, ReqHeaderEntity entity)
        {
            // A copy of the status is taken before mapping. HandleStatusChange judges the change
            // from this value, and the closing of detail lines only runs if the status actually
            // moved.
            string previousStatus = entity.Status.Clone() as string;

            // This runs before any mapping, so a TransId on an update is dropped before the base
            // mapping could copy it.
            ClearPostFieldIfRequired(entity, masterFile);

            // Map the APAR id, the contract and the status.
            SetAndValidateIfValueIsDifferent(entity, masterFile, "AparId", "apar_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "ContractId", "contract_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Status", "status");

            MapEntityFromMasterFile(entity, masterFile, "order_id");

            // resource_id2 is set only on new rows, copied from ResourceId, and validated right
            // away.
            if (RowAdded)
            {
                entity.ResourceId2 = entity.ResourceId;
                UseCase.ValidateField(Ctx.Client, entity, "resource_id2");
            }

            // The base mapping runs after the explicit fields. HandleStatusChange then sees the
            // status field the master file sent.
            base.MapToEntity(masterFile, entity);

            // Check if the status flag has changed.
            HandleStatusChange(entity, masterFile, previousStatus);

            if (entity.Status == "C")
            {
                // If no change is made to the status field details should NOT be mapped since these fields are read-only.
                // This can happen if there is another relation that has changed AND we are updating a Closed infosheet. 
                if (entity.RowState != RowStateType.NewRow)
                {
                    // Detail lines of a closed requisition are read-only, so the detail relation
                    // is dropped from the master file instead of being mapped.
                    Ctx.AddMessage($"Requisition: {entity.OrderId} has status \"C\". Ignoring the detail lines");
                    // Remove Details from calvaren.
                    masterFile.RelatedMasterFiles.RemoveAll(r => r.MasterFileName == "Requisition_Details");

                    //Set the status of all lines not in a final state to "Closed"
                    if (previousStatus != entity.Status)
                    {
                        foreach (var detail in entity.Details<ReqdetailEntity>()
                            .Where(dtl => dtl.Status != entity.Status))
                        {
                            // Lines already at "T" or "F" keep their final status. Every other
                            // line follows the header to "C".
                            if (detail.Status != "T" && detail.Status != "F")
                            {
                                detail.Status = "C";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When inserting new entities a posting cycle is required;
        /// otherwise the posting cycle sent by the client is removed.
        /// </summary>
        private void ClearPostFieldIfRequired(ReqHeaderEntity entity, IMasterFile masterFile)
        {
            // An insert without TransId gets a column error but mapping still goes on. On updates
            // the posting cycle is always removed.
            if ((masterFile.Operation == Operation.Insert))
            { 
                if (!masterFile.HasFieldWithValue("TransId"))
                {
                    entity.SetColumnError("trans_id", "You must specify a posting cycle when inserting a new order");
                }
            }
            else
            {
                RemoveField(masterFile, "TransId", false);
            }
        }

        /// <summary>
        /// currentStatus is the status before mapping. Requisitions that were closed can still be
        /// inserted, but they reject updates. "T", "F", "G" and "A" reject any change, whatever the
        /// row state.
        /// </summary>
        private static void HandleStatusChange(ReqHeaderEntity entity, IMasterFile masterFile, string currentStatus)
        {
            switch (currentStatus)
            {
                case "C":
                    if (entity.RowState == RowStateType.UpdatedRow)
                    {
                        entity.SetColumnError("status",
                                              "You can't update any field if the status is Closed.");
                    }
                    return;
                case "T":
                case "F":
                case "G":
                case "A":
                    entity.SetColumnError("status",
                        "You can't update any field if the status is Finished, Terminated, GeneratedProposal or RejectedFromProposal.");
                    return;
            }

            string updatedStatus = masterFile.GetFieldValue<string>("Status");

            // If the master file sends no Status, the status is not being changed, so nothing more
            // is checked.
            if (updatedStatus == null)
            {
                return;
            }

            // Resending the same status on an existing row is allowed. On a new row it is still
            // checked, so an insert with "T" is rejected.
            if (updatedStatus == currentStatus && entity.RowState != RowStateType.NewRow)
            {
                return;
            }

            if (updatedStatus == "T" || updatedStatus == "G" ||
                updatedStatus == "A" || updatedStatus == "F")
            {
                if (entity.RowState == RowStateType.NewRow)
                {
                    entity.SetColumnError("status", "You can't insert a masterfile with status " + updatedStatus + ".");
                }
                else if (entity.RowState == RowStateType.UpdatedRow)
                {
                    entity.SetColumnError("status", "You can't update the masterfile status to " + updatedStatus + ".");
                }
            }
        }

        #endregion
    }
}
