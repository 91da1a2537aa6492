/*
 * Imports supplier factoring master files into the supplier client. BeforeStartParsing takes that
 * client from the alternative clients. The entity query, the per-file filter and the mapping then
 * all use it, keyed on factor_short. Autonumbers before save are fetched with the client rather
 * than with the number series id the caller passes.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals;
using Agresso.Interface.Financials.CustomerSupplier;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;
using Agresso.Meta;

namespace CALVAREN.Service.AgressoServices.SupplierFactor
{
    internal sealed class SupplierFactorService : BaseMasterFileService<ISupplierFactoring, SupplierFactoringEntity>
    {
        internal SupplierFactorService(CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Null until BeforeStartParsing sets it; the services and queries built from it depend on
        /// that order.
        /// </summary>
        private string _client;
        protected internal override FlexiFieldService<ISupplierFactoring, SupplierFactoringEntity> FlexiFieldService => new FlexiFieldService<ISupplierFactoring, SupplierFactoringEntity>(Ctx, CalvarenDataCarrier);

        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier, _client);

        protected internal override DocumentArchiveService DocumentArchiveService => new DocumentArchiveService(Ctx, CalvarenDataCarrier, _client);

        /// <summary>
        /// The caller's number series id is ignored, and the base version receives the supplier
        /// client in its place.
        /// </summary>
        protected override void GetAutoNumbersBeforeSave(
            // ReSharper disable once UnusedParameter.Local
            string noSeriesId)
        {
            base.GetAutoNumbersBeforeSave(_client);
        }

        protected internal override bool BeforeStartParsing()
        {
            // Set before the base parsing starts, so the client is known for every later query and
            // mapping.
            _client = Ctx.AlternativeClients.SuppClient;
            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            return new EntityQuery(typeof(SupplierFactoringEntity))
                .AddFilter("client", _client)
                .AddFilter("factor_short", BinOpType.Eq, GetIdFilter());
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // One master file is matched by client plus factor_short equal to its Id.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, _client).And()
                .AppendExpression("factor_short", TempTableOperator.Equal, masterFile.Id);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, SupplierFactoringEntity entity)
        {
            base.MapToEntity(masterFile, entity);

            ((SupplierFactoringEntityBase)entity).Client = _client;
            // The entity's AparId is compared with the master file's apar_id and set and validated
            // only when different.
            SetAndValidateIfValueIsDifferent(entity, masterFile, "AparId", "apar_id");
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
