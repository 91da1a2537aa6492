/*
 * Loads, maps and saves customer master data for the customer client taken from the context's
 * alternative clients, keyed by apar_id. The address, document archive, flexi-field and relation
 * helpers are built anew on each property read, using the current client. Under auto numbering
 * where manual numbers are not allowed, a single inserted customer gets a generated id before
 * handling, and its original id is restored afterwards. In that case the head office is also
 * pointed at the customer's own id. Once the final number is known, it is copied into document
 * relation values, document index values and the head office before the customer id itself is
 * replaced.
 */
using AppContext = Agresso.Foundation.AppContext;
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
using CALVAREN.Service.AgressoServices.CourseEvent;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Customer
{
    internal sealed class CustomerService : BaseMasterFileService<ICustomer, CustomerEntity>
    {
        internal CustomerService(CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Customer client read in BeforeStartParsing; it is null until then, and any helper built
        /// earlier receives that null.
        /// </summary>
        private string _client;
        /// <summary>
        /// Cached answer of IsAutonumberManualAllowed; null until the first call.
        /// </summary>
        private bool? _autoNumberManualAllowed;
        /// <summary>
        /// Value returned by HandleAutonumberingId for an inserted customer, compared in
        /// MapToEntity and passed back to RestoreIdBeforeAutonumbering.
        /// </summary>
        private string _headOffice;

        protected internal override FlexiFieldService<ICustomer, CustomerEntity> FlexiFieldService =>
            new FlexiFieldService<ICustomer, CustomerEntity>(Ctx, CalvarenDataCarrier);
        /// <summary>
        /// Each read builds a new instance with whatever _client holds at that moment.
        /// </summary>
        protected internal override AddressService AddressService => 
            new AddressService(Ctx, CalvarenDataCarrier, _client);
        protected internal override IRelationService RelationService =>
            new RelationService(Ctx, CalvarenDataCarrier);
        protected internal override DocumentArchiveService DocumentArchiveService =>
            new DocumentArchiveService(Ctx, CalvarenDataCarrier, _client);
        protected override string AutoNumberEntityTable => "acuheader";
        protected override string AutoNumberField => "apar_id";

        private bool IsAutonumberManualAllowed()
        {
            // The generator is created and queried only once per service instance; later calls
            // reuse the stored answer.
            if (_autoNumberManualAllowed.HasValue) return _autoNumberManualAllowed.Value;
            
            var autoNumberGenerator = ObjectFactory.CreateInstance<IAutoNumberGenerator>();
            autoNumberGenerator.Init("apar_id_ref", "acuheader", AppContext.Request.MenuId);
            _autoNumberManualAllowed = autoNumberGenerator.ManualAllowed(AttrId);

            return _autoNumberManualAllowed.Value;
        }

        protected override void GetAutoNumbersBeforeSave(string logText)
        {
            //Custom implementation needed because apar_id needs to be updated on Related Master Files beforehand
            base.GetAutoNumbersBeforeSave(_client);
        }

        protected internal override bool BeforeStartParsing()
        {
            // Rejects the whole run, returning false without calling the base, when inserts with a
            // document archive would need a generated number that cannot be set manually.
            if (HasAutoNumbering && !IsAutonumberManualAllowed() && HasDocumentArchive && HasInserts)
            {
                Ctx.AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
                return false;
            }

            // Assigned only after the check passes, so a rejected run leaves _client unset.
            _client = Ctx.AlternativeClients.CustomerClient;
            return base.BeforeStartParsing();
        }
        
        protected internal override EntityQuery GetSelectQuery()
        {
            return new EntityQuery(typeof(CustomerEntity))
                .AddFilter("client", _client)
                .AddFilter("apar_id", BinOpType.Like, GetIdFilter());
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", _client)
                .And()
                .AppendExpression("apar_id", masterFile.Id);
        }

        /// <summary>
        /// Needed for autonumbering of the Adress, DocArch, etc. This must be done before the insert statement.
        /// </summary>
        protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, CustomerEntity entity)
        {
            base.BeforeHandleMasterfile(masterFile,entity);
            
            // The id swap is limited to a run with exactly one master file that is an insert under
            // non-manual auto numbering; AfterHandleMasterfile checks the same four conditions so
            // the swap and restore stay paired.
            if (NumberOfMasterFiles == 1)
            {
                if (HasAutoNumbering)
                {
                    if (masterFile.Operation == Operation.Insert)
                    {
                        if (!IsAutonumberManualAllowed())
                        {
                            _headOffice = HandleAutonumberingId(masterFile);
                        }
                    }
                }
            }
        }
    
        /// <summary>
        /// Needed for autonumbering of the Adress, DocArch, etc. Restore MasterFile.Id. Must be done after the insert statement.
        /// </summary>
        protected internal override void AfterHandleMasterfile(IMasterFile masterFile, CustomerEntity entity)
        {
            base.AfterHandleMasterfile(masterFile, entity);
            
            if (NumberOfMasterFiles == 1)
            {
                if (HasAutoNumbering)
                {
                    if (masterFile.Operation == Operation.Insert)
                    {
                        if (!IsAutonumberManualAllowed())
                        {
                            RestoreIdBeforeAutonumbering(masterFile, _headOffice);
                        }
                    }
                }
            }
        }

        protected internal override void MapToEntity(IMasterFile masterFile, CustomerEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            entity.Client = _client;

            SetAndValidateIfValueIsDifferent(entity, masterFile, "CustomerID", "apar_id");

            MapEntityFromMasterFile(entity, masterFile);
        
            if (NumberOfMasterFiles == 1)
            {
                if (HasAutoNumbering)
                {
                    if (masterFile.Operation == Operation.Insert)
                    {
                        //Set Headoffice
                        if (entity.HeadOffice == _headOffice || string.IsNullOrEmpty(entity.HeadOffice))
                        {
                            entity.HeadOffice = entity.CustomerID;
                        }
                    }
                }
            }
        }
        protected override void SetAutonumberIdOnMainAndRelatedEntities(CustomerEntity mainEntity, string autoNumber,
            IMasterFile masterFile)
        {
            // RelValue is replaced only on the entry matching this master file's attribute and old
            // id, but the three AttVal fields are overwritten on every detail.
            foreach (RelValueEntity docValue in mainEntity.Details<RelValueEntity>())
            {
                if (docValue.RelAttrId == masterFile.AttributeId && docValue.RelValue == masterFile.Id)
                {
                    docValue.RelValue = autoNumber;
                }

                docValue.AttValFrom = autoNumber;
                docValue.AttValTo = autoNumber;
                docValue.AttValue = autoNumber;
            }
            
            // Index values are matched against the old CustomerID, so this step must run before
            // CustomerID is reassigned below.
            foreach (var indexValue in mainEntity.GetDataCarrier().GetEntities<DocIndexValueEntity>()
                .Where(x => x.IndexValue == mainEntity.CustomerID))
            {
                indexValue.IndexValue = autoNumber;
            }

            // This also compares against the old id. A customer whose HeadOffice and CustomerID
            // are both "TMP" ends with both set to the new number, while a different head office
            // is kept.
            if (mainEntity.HeadOffice == mainEntity.CustomerID)
            {
                mainEntity.HeadOffice = autoNumber;
            }
            
            mainEntity.CustomerID = autoNumber;
        }
    }
}
