using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Financials.CustomerSupplier;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;
using Agresso.Types;
using Agresso.Meta;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.CustomerGroup
{
    #region Class Structure

    /*
    * Service
    * |- FlexiField Service
    * |- Document Archive Service
    * |
    * |- Parse
    * |   |- [optional] BeforeStartParsing()
    * |   |
    * |   |-[For every row:]
    * |        |- LookupOrInitialize()
    * |        |   |- GetSelectQuery()
    * |        |   |- SelectOne()   - from base class
    * |        |
    * |        |- [if row is to be saved:]
    * |        |   |- BeforeSave() - from base class
    * |        |   |- MapToEntity()
    * |        |   |   |- base.MapToEntity()   - from base class
    * |        |   |- AfterSave()   - from base class
    * |        |
    * |        |- [if row is to be deleted:]
    * |        |   |- GetFilterQuery()
    * |        |   |- RowDelete()
    * |
    * |- GetEntityData()
    * |   |- GetSelectQuery()
    * |   |- SelectEntities<ICustomerGroup, CustomerGroupEntity>()
    * |
    * |- [optional] BeforeStartSerializing()
    * |
    * |- [For every Entity:]
    * |   |- If it has FLEXI FIELDS:
    * |   |   |- FlexiFieldService.RetrieveFlexiFields()   - is handled in the FlexiFields project
    * | 
    * |   |- If it has DOCUMENT ARCHIVE:
    * |   |   |- DocumentArchiveService.RetrieveDocuments()   - is handled in the FlexiFields project
    * |
    * |- [Serialize into a MasterFile using the protected method]
    * |   |- SerializeMasterFile() - from base class
    * |
    * |- [optional] AfterEndSerializing()
    * |
    * |- DataCarrier.Dispose()
    * |- return serviceResponse
    */

    #endregion

    internal sealed class CustomerGroupService : BaseMasterFileService<ICustomerGroup, CustomerGroupEntity>
    {
        internal CustomerGroupService(CalvarenServiceContext ctx) : base(ctx) { }

        #region FlexiField service and Document archive service

        /// <summary>
        /// A new FlexiFieldService is built on every read of this property, so callers that need
        /// one instance across rows should keep the reference themselves.
        /// </summary>
        protected internal override FlexiFieldService<ICustomerGroup, CustomerGroupEntity> FlexiFieldService => new FlexiFieldService<ICustomerGroup, CustomerGroupEntity>(Ctx, CalvarenDataCarrier);
        /// <summary>
        /// Built per read like the flexi-field service, and it takes _client, so it only sees the
        /// customer client once BeforeStartParsing has run.
        /// </summary>
        protected internal override DocumentArchiveService DocumentArchiveService => new DocumentArchiveService(Ctx, CalvarenDataCarrier, _client);

        /// <summary>
        /// The numberSuffix argument is ignored; auto numbers are always fetched for the customer
        /// client rather than the caller's value.
        /// </summary>
        protected override void GetAutoNumbersBeforeSave(string numberSuffix)
        {
            base.GetAutoNumbersBeforeSave(_client);
        }

        #endregion


        #region Agresso Definition
        private string _client;

        /// <summary>
        /// The customer client must be captured before parsing starts because every query and
        /// mapping in this class filters or writes on _client.
        /// </summary>
        protected internal override bool BeforeStartParsing()
        {
            _client = Ctx.AlternativeClients.CustomerClient;

            return base.BeforeStartParsing();
        }

        /// <summary>
        /// Lookup is scoped to the customer client and the row's apar_gr_id, so a group with the
        /// same id under another client is never matched.
        /// </summary>
        protected internal override EntityQuery GetSelectQuery()
        {
            EntityQuery selectQuery = new EntityQuery(typeof(CustomerGroupEntity))
                .AddFilter("client", _client)
                .AddFilter("apar_gr_id", BinOpType.EqualTo, GetIdFilter());
            return selectQuery;
        }
        #endregion

        #region Subscriber Definition

        /// <summary>
        /// Delete filter uses the same client and group id as the lookup, keeping deletes limited
        /// to the row that was matched.
        /// </summary>
        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            TempTableQuery filterQuery = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, _client).And()
                .AppendExpression("apar_gr_id", TempTableOperator.Equal, masterFile.Id);
            return filterQuery;
        }

        protected internal override void MapToEntity(IMasterFile masterFile, CustomerGroupEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            // Client is set after the base mapping so the customer client always wins over any
            // client value the base mapping may have written.
            entity.Client = _client;
            //MAP START method = "AparGrId"
			SetAndValidateIfValueIsDifferent(entity, masterFile, "AparGrId", "apar_gr_id");
			//MAP END
			MapEntityFromMasterFile(entity, masterFile);
        }
        #endregion
    }
}
