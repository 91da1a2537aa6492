/*
 * Maps supplier-group master files onto Agresso supplier-group entities, working in the supplier
 * client from the context's alternative clients rather than the default client. BeforeStartParsing
 * stores that client in _client. The select query, the filter query, entity mapping,
 * auto-numbering and the document-archive helper all read _client afterwards, so they depend on
 * that call having run first. Records are keyed by client plus apar_gr_id.
 */
using Agresso.Foundation;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;

namespace CALVAREN.Service.AgressoServices.SupplierGroup
{
    /// <summary>
    /// Deliver interface with Agresso.
    /// </summary>
    internal sealed class SupplierGroupService : BaseMasterFileService<Agresso.Interface.Financials.CustomerSupplier.ISupplierGroup, Agresso.Interface.Financials.CustomerSupplier.SupplierGroupEntity>
    {
        internal SupplierGroupService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// The supplier client. It is assigned only in BeforeStartParsing and stays null until
        /// then.
        /// </summary>
        private string _client;

        protected internal override FlexiFieldService<Agresso.Interface.Financials.CustomerSupplier.ISupplierGroup, Agresso.Interface.Financials.CustomerSupplier.SupplierGroupEntity> FlexiFieldService
        {
            // A new FlexiFieldService is built on each read, so no state is kept between uses of
            // the property.
            get { return new FlexiFieldService<Agresso.Interface.Financials.CustomerSupplier.ISupplierGroup, Agresso.Interface.Financials.CustomerSupplier.SupplierGroupEntity>(Ctx, CalvarenDataCarrier); }
        }

        protected internal override DocumentArchiveService DocumentArchiveService
        {
            // Passes _client so archive relations are stored under the supplier client. Like the
            // flexi-field property, each read builds a new instance.
            get { return new DocumentArchiveService(Ctx, CalvarenDataCarrier, _client); }
        }

        protected override void GetAutoNumbersBeforeSave(string clientParam)
        {
            // The clientParam argument is ignored and _client is passed instead, so auto numbers
            // are taken in the supplier client.
            base.GetAutoNumbersBeforeSave(_client);
        }

        protected internal override bool BeforeStartParsing()
        {
            // This is set before the base parsing starts, so later queries and mapping see the
            // supplier client.
            _client = Ctx.AlternativeClients.SuppClient;
            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            EntityQuery entityQuery = new EntityQuery(typeof(Agresso.Interface.Financials.CustomerSupplier.SupplierGroupEntity));
            entityQuery.AddFilter("client", _client);
            // GetIdFilter supplies the id values matched against apar_gr_id within the supplier
            // client.
            entityQuery.AddFilter("apar_gr_id", BinOpType.eqFilterText, GetIdFilter());
            return entityQuery;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            TempTableQuery tempTableQuery = new TempTableQuery();
            // This locates the matching row by the same client and id pair that the select query
            // uses.
            tempTableQuery
                .AppendExpression("client", TempTableOperator.EqualTo, _client)
                .And().AppendExpression("apar_gr_id", TempTableOperator.EqualTo, masterFile.Id);
            return tempTableQuery;
        }

        protected internal override void MapToEntity(IMasterFile masterFile, Agresso.Interface.Financials.CustomerSupplier.SupplierGroupEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            // Client is forced to _client after base mapping, so the entity always carries the
            // supplier client.
            entity.Client = _client;
            // apar_gr_id is taken from the master file's AparGrId field before the remaining
            // fields are mapped.
            SetAndValidateIfValueIsDifferent(entity, masterFile, "AparGrId", "apar_gr_id");
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
