/*
 * Keeps the supplier record that belongs to a personnel record, as a single related master file
 * built on BaseSingleRelationService. Rows are found by client and by the supplier id on the
 * parent. To create a row, a handler adds a supplier to the data carrier, and the row is then read
 * back and flagged as added. Mapping fills empty supplier fields from the parent and the personnel
 * entity, runs the base mapping, and then sets the supplier client.
 */
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;

namespace CALVAREN.Service.AgressoServices.Personnel
{
    internal sealed class PersonnelSupplierService : BaseSingleRelationService<IPersonnel, SupplierEntity>
    {
        /// <summary>
        /// The handler is created on first use through GetPersonnelSupplierHandler and then reused.
        /// </summary>
        private readonly Lazy<IPersonnelSupplierHandler> _personnelSupplierHandler = Agresso.Foundation.ObjectFactory.CreateInstanceLazy<IPersonnelSupplierHandler>();

        internal PersonnelSupplierService(CALVAREN.Service.Base.CalvarenServiceContext svcContext, DataCarrier dataCarrier)
            : base(svcContext, dataCarrier)
        {
        }

        private IPersonnelSupplierHandler GetPersonnelSupplierHandler()
        {
            return this._personnelSupplierHandler.Value;
        }

        private PersonnelEntity GetPersonnelEntity()
        {
            return this.CurrentParentEntity as PersonnelEntity;
        }

        protected override string RelatedMasterFileName
        {
            get
            {
                return "Supplier";
            }
        }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // Matches rows for the current client whose apar_id equals the parent's SupplierId
            // field.
            return new TempTableQuery().AppendExpression("real_client", TempTableOperator.Equals, Ctx.Client).And().AppendExpression("apar_id", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.GetFieldValue<string>("SupplierId"));
        }

        protected override SupplierEntity CreateRowAndRetrieveAsEntity()
        {
            this.RowAdded = true;
            // The handler must add the row first so that the SelectOne below can find it.
            this.GetPersonnelSupplierHandler().AddSupplierToDataCarrier(this.GetPersonnelEntity());
            // The lookup uses the personnel entity's SupplierId, which becomes null when the
            // parent is not a PersonnelEntityBase.
            SupplierEntity entity = base.CalvarenDataCarrier.SelectOne<SupplierEntity>(new TempTableQuery().AppendExpression("real_client", TempTableOperator.Equals, Ctx.Client).And().AppendExpression("apar_id", TempTableOperator.Equals, (this.GetPersonnelEntity() as PersonnelEntityBase)?.SupplierId), false);
            entity.SetAdded();
            return entity;
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile parent, SupplierEntity entity)
        {
            if (parent.ParentMasterFile.FieldExists("SupplierId", true))
            {
                entity.SupplierID = parent.ParentMasterFile.GetFieldValue<string>("SupplierId");
            }

            this.SetAndValidateIfValueIsDifferent(entity, parent, "SupplierGroupID", "apar_gr_id");

            // The name, short name and external reference are filled only when empty, so existing
            // values are kept.
            if (string.IsNullOrEmpty(entity.SupplierName))
            {
                entity.SupplierName = this.GetPersonnelEntity().Name;
            }

            if (string.IsNullOrEmpty(entity.ShortName))
            {
                entity.ShortName = parent.ParentMasterFile.GetFieldValue<string>("ShortName");
            }
            
            if (string.IsNullOrEmpty(entity.ExternalReference))
            {
                // This runs after ShortName is filled, so a new row can take the short name from
                // the parent.
                entity.ExternalReference = entity.ShortName;
            }

            // A customer id of "0" is cleared to empty.
            if (entity.CustomerID == "0")
            {
                entity.CustomerID = string.Empty;
            }

            base.MapToRelatedEntity(parent, entity);
            // This is set after the base mapping, so it is the client the entity keeps.
            entity.Client = Ctx.AlternativeClients.SuppClient;
        }
    }
}
