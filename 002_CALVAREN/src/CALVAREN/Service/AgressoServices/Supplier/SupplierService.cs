/*
 * Imports supplier master files into the supplier client, with special handling for autonumbered
 * ids. BeforeStartParsing refuses document-archive inserts under non-manual autonumbering, then
 * picks the supplier client that the queries, mapping and address and archive services use.
 * Whether manual numbering is allowed is asked once and cached. With a single inserted master file
 * under non-manual numbering, the id from HandleAutonumberingId is kept between the before and
 * after hooks and then restored. Under manual numbering, numbers are fetched again before saving,
 * and SetAutonumberIdOnMainAndRelatedEntities moves a new id onto relations, head office and
 * document index values.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Supplier
{
    internal sealed class SupplierService : BaseMasterFileService<ISupplier, SupplierEntity>
    {
        internal SupplierService(CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Stays null until BeforeStartParsing runs, so the service properties and queries that
        /// read it must only be used after that.
        /// </summary>
        private string _client;
        /// <summary>
        /// Written in BeforeHandleMasterfile and read back in AfterHandleMasterfile for the same
        /// inserted master file.
        /// </summary>
        private string _autoId;

        /// <summary>
        /// A new instance is built on every read, so callers holding one instance do not share it
        /// with later reads.
        /// </summary>
        protected internal override FlexiFieldService<ISupplier, SupplierEntity> FlexiFieldService => new FlexiFieldService<ISupplier, SupplierEntity>(Ctx, CalvarenDataCarrier);

        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier, _client);

        protected internal override DocumentArchiveService DocumentArchiveService => new DocumentArchiveService(Ctx, CalvarenDataCarrier, _client);

        protected internal override IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);

        // Until (if) we handle Autonumber case "I" where additional ID is in a different colum, we must handle this in code
        protected internal override bool AllowAutonumber => false;

        /// <summary>
        /// Null means not yet asked; after the first call the answer is reused for the life of this
        /// service.
        /// </summary>
        private bool? _manualAllowed;
        private bool _ManualAllowed()
        {
            if (!_manualAllowed.HasValue)
            {
                // The generator is set up for the apar_id column of asuheader under the current
                // request's menu id, then asked about AttrId.
                var autoIdService = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>();
                autoIdService.Init("apar_id", "asuheader", Agresso.Foundation.AppContext.Request.MenuId);
                _manualAllowed = autoIdService.ManualAllowed(AttrId);
            }
            return _manualAllowed.Value;
        }

        /// <summary>
        /// Both this field and the table below are empty unless manual numbering is allowed.
        /// </summary>
        protected override string AutoNumberField => _ManualAllowed() ? "apar_id" : string.Empty;

        protected override string AutoNumberEntityTable => _ManualAllowed() ? "asuheader" : string.Empty;

        ///<inheritdoc/>
        protected override void SetAutonumberIdOnMainAndRelatedEntities(SupplierEntity entity, string newId, IMasterFile oldIdComponent)
        {
            var supplierEntity = entity;
            // A relation value is renamed only when it points at the old id's attribute and id,
            // but its from, to and value attributes are set to the new id in every case.
            foreach (var relValueEntity in supplierEntity.Details<RelValueEntity>())
            {
                if (relValueEntity.RelAttrId == oldIdComponent.AttributeId && relValueEntity.RelValue == oldIdComponent.Id)
                {
                    relValueEntity.RelValue = newId;
                }
                relValueEntity.AttValFrom = newId;
                relValueEntity.AttValTo = newId;
                relValueEntity.AttValue = newId;
            }

            var supplierEntityBase = (SupplierEntityBase)supplierEntity;
            // A supplier that is its own head office keeps that link: with HeadOffice and
            // SupplierID both "S1", HeadOffice becomes the new id.
            if (supplierEntityBase.HeadOffice == supplierEntityBase.SupplierID)
            {
                supplierEntityBase.HeadOffice = newId;
            }

            // Document index values are matched on the old SupplierID, which is why the id itself
            // is replaced only afterwards.
            foreach (var docIndexValueEntity in supplierEntity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(d => d.IndexValue == supplierEntity.SupplierID))
            {
                docIndexValueEntity.IndexValue = newId;
            }
            // Done last because the head-office and document-index checks above compare against
            // the old id.
            supplierEntityBase.SupplierID = newId;
        }

        protected internal override bool BeforeSave()
        {
            // Renumbering before save happens only when autonumbering is on, manual entry is
            // allowed and this entity exists; it uses the first master file's attribute id.
            var idHedaderEntity = CalvarenDataCarrier.Get<Agresso.Interface.Fundamentals.Attributes.IdHeaderEntity>();
            if (HasAutoNumbering)
            {
                if (_ManualAllowed())
                {
                    if (idHedaderEntity != null)
                    {
                        // Set the correct new number again
                        AutoNumberHandler.GetAutoNumbersBeforeSave(idHedaderEntity.NoSeriesId, Ctx.MasterFiles.First().AttributeId, _client);
                    }
                }
            }
            return base.BeforeSave();
        }

        protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, SupplierEntity entity)
        {
            base.BeforeHandleMasterfile(masterFile, entity);
            // The id swap below is done only for a single master file; with several, neither hook
            // touches the id.
            if (NumberOfMasterFiles == 1)
            {
                if (HasAutoNumbering)
                {
                    if (masterFile.Operation == Operation.Insert)
                    {
                        if (!_ManualAllowed())
                        {
                            // We store the id, because it is used for saving the guid
                            _autoId = HandleAutonumberingId(masterFile);
                        }
                    }
                }
            }
        }

        protected internal override void AfterHandleMasterfile(IMasterFile masterFile, SupplierEntity entity)
        {
            base.AfterHandleMasterfile(masterFile, entity);
            if (NumberOfMasterFiles == 1)
            {
                if (HasAutoNumbering)
                {
                    if (masterFile.Operation == Operation.Insert)
                    {
                        if (!_ManualAllowed())
                        {
                            // Set back the inputed id on the apar_id, 
                            // to be sure to be able to save the guid if present
                            RestoreIdBeforeAutonumbering(masterFile, _autoId);
                        }
                    }
                }
            }
        }


        protected internal override bool BeforeStartParsing()
        {
            // Returning false here stops parsing before _client is set.
            if (HasAutoNumbering && !_ManualAllowed() && HasDocumentArchive && HasInserts)
            {
                Ctx.AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
                return false;
            }
            // Must run before queries or mapping, which all filter or write on this client.
            _client = Ctx.AlternativeClients.SuppClient;
            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            return new EntityQuery(typeof(SupplierEntity))
                .AddFilter("client", _client)
                .AddFilter("apar_id", BinOpType.Eq, GetIdFilter());
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, _client).And()
                .AppendExpression("apar_id", TempTableOperator.Equal, masterFile.Id);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, SupplierEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            var supplierEntityBase = (SupplierEntityBase)entity;
            // The client comes from _client, not from the master file.
            supplierEntityBase.Client = _client;
            // Compares the entity's SupplierID with the master file's apar_id value and sets and
            // validates it only when they differ.
            SetAndValidateIfValueIsDifferent(entity, masterFile, "SupplierID", "apar_id");
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
