/*
 * Saves pay scale header entities, keyed by client and dim value. It hands each master file's
 * Alternative rows to PayScaleAlternativeService, which works on the same data carrier. After a
 * successful save with no errors, PostSave reads the default period range from system parameters
 * for the request client. It then writes that range to the matching agldimvalue rows whose
 * attribute is C20. If a parameter is missing, PostSave adds an error and returns false without
 * calling the base.
 */
using Agresso.Interface.Fundamentals.Constants;
using Agresso.Interface.CoreServices;
using System;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Payroll;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PayScale
{
    internal sealed class PayScaleService : BaseMasterFileService<IPayScale, PayScaleHeaderEntity>
    {
        /// <summary>
        /// The system parameter service is created only on first use, which happens in PostSave.
        /// </summary>
        private readonly Lazy<ISystemParameter> _systemParameter = ObjectFactory.CreateInstanceLazy<ISystemParameter>();
        public PayScaleService(CalvarenServiceContext ctx) : base(ctx) { }

        private PayScaleAlternativeService PayScaleSpecialService()
        {
            // A new child service is built on every call, and it shares CalvarenDataCarrier so the
            // alternative entities land in the same carrier as the header.
            return new PayScaleAlternativeService(Ctx, CalvarenDataCarrier);
        }
        
        private ISystemParameter SystemParameter => _systemParameter.Value;

        protected internal override void CallCustomRelationServices(IMasterFile masterFile, PayScaleHeaderEntity relatedEntity)
        {
            PayScaleSpecialService().SetRelations(masterFile, relatedEntity);
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(PayScaleHeaderEntity));
            query.AddFilter("client", Client);
            // The id filter is applied with In, so it can match several dim values.
            query.AddFilter("dim_value", BinOpType.In, GetIdFilter());
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Eq, Client)
                .And()
                .AppendExpression("dim_value", TempTableOperator.Eq, masterFile.Id);
        }

        protected internal override bool PostSave(bool successfullyCreated)
        {
            if (!Ctx.HasErrors() && successfullyCreated)
            {
                // The non-short-circuit | runs both Get calls. If either parameter is missing, one
                // error is added and no rows are updated.
                if (!SystemParameter.Get(SysParameter.DEF_PERIOD_FROM, Agresso.Foundation.AppContext.Request.Client, out var periodFrom) |
                    !SystemParameter.Get(SysParameter.DEF_PERIOD_TO, Agresso.Foundation.AppContext.Request.Client, out var periodTo))
                {
                    Ctx.AddError("Could not set periods in agldimvalue since the system parameters DEF_PERIOD_FROM and DEF_PERIOD_TO are not defined");
                    return false;
                }
                // One UPDATE is issued per header entity in the carrier, and every entity gets the
                // same period range, for example two dim values produce two updates with identical
                // periods.
                var entities = CalvarenDataCarrier.GetEntities<PayScaleHeaderEntity>();
                foreach (var entity in entities)
                {
                    // Values are bound as parameters. Only the attribute filter is fixed in the
                    // SQL text.
                    var sql = (Sql) "  UPDATE agldimvalue SET";
                    sql.Append("        period_from = @period_from");
                    sql.Comma();
                    sql.Append("        period_to = @period_to");
                    sql.Append(" WHERE");
                    sql.Append("        attribute_id = 'C20' AND ");
                    sql.Append("        client = @client AND ");
                    sql.Append("        dim_value = @dim_value");
                    sql["period_from"] = periodFrom;
                    sql["period_to"] = periodTo;
                    sql["client"] = entity.Client;
                    sql["dim_value"] = entity.DimValue;
                    DatabaseContext.Current.Execute(sql);
                }
            }
            // The base PostSave also runs when the save failed or errors were already recorded.
            return base.PostSave(successfullyCreated);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, PayScaleHeaderEntity relatedEntity)
        {
            base.MapToEntity(masterFile, relatedEntity);
            // The dim value is set first through SetAndValidateIfValueIsDifferent, and then the
            // remaining fields are copied from the master file.
            SetAndValidateIfValueIsDifferent(relatedEntity, masterFile, "DimValue", "dim_value");
            MapEntityFromMasterFile(relatedEntity, masterFile);
        }
    }
}
