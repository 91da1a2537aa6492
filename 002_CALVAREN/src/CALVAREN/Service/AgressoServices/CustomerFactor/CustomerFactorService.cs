/*
 * Loads, maps and saves customer factoring records for the customer client taken from the
 * context's alternative clients, keyed by factor_short. BeforeStartParsing captures that client
 * before calling the base. The select query, the per-row filter, the entity mapping and the
 * address and document archive helpers all use it. Each mapped entity gets the client, then AparId
 * and apar_id are passed to SetAndValidateIfValueIsDifferent before the remaining fields are
 * copied.
 */
using Agresso.Foundation;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;

namespace CALVAREN.Service.AgressoServices.CustomerFactor
{
    internal sealed class CustomerFactorService : BaseMasterFileService<ICustomerFactoring, CustomerFactoringEntity>
    {
        internal CustomerFactorService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Null until BeforeStartParsing; helpers built by the getters below take whatever value it
        /// holds when they are read.
        /// </summary>
        private string _client;

        protected internal override FlexiFieldService<ICustomerFactoring, CustomerFactoringEntity> FlexiFieldService =>
            new FlexiFieldService<ICustomerFactoring, CustomerFactoringEntity>(Ctx, CalvarenDataCarrier);

        protected internal override AddressService AddressService =>
            new AddressService(Ctx, CalvarenDataCarrier, _client);

        protected internal override DocumentArchiveService DocumentArchiveService =>
            new DocumentArchiveService(Ctx, CalvarenDataCarrier, _client);

        protected override void GetAutoNumbersBeforeSave(string logText)
        {
            //Custom implementation needed because apar_id needs to be updated on Related Master Files beforehand
            base.GetAutoNumbersBeforeSave(_client);
        }
        protected internal override bool BeforeStartParsing()
        {
            _client = Ctx.AlternativeClients.CustomerClient;
            return base.BeforeStartParsing();
        }
        
        protected internal override EntityQuery GetSelectQuery()
        {
            // Selects the client's rows whose factor_short matches GetIdFilter with LIKE, while
            // GetFilterQuery matches a single master file's id exactly.
            return new EntityQuery(typeof(CustomerFactoringEntity))
                .AddFilter("client", _client)
                .AddFilter("factor_short", BinOpType.Like, GetIdFilter());
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", _client)
                .And()
                .AppendExpression("factor_short", masterFile.Id);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, CustomerFactoringEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            // Set after the base mapping, so the customer client replaces any client value the
            // base step may have put on the entity.
            entity.Client = _client;

            SetAndValidateIfValueIsDifferent(entity, masterFile, "AparId", "apar_id");

            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
