/*
 * Imports pay scale header master files and, after a successful save, writes default period bounds
 * onto the matching dimension values. Rows are selected by client and id filter, matched one at a
 * time on client and dim_value, mapped field by field, and then passed to a wage rule alternative
 * parser to handle their related master files. PostSave runs the database update only when the
 * save succeeded and the service context holds no errors.
 */
using System;
using System.Linq;
using System.Net.Mail;
using Agresso.BusinessData;
using Agresso.Foundation;
using Agresso.ExceptionHandling;
using Agresso.Interface.CommonServices;
using Agresso.Interface.Fundamentals;
using Agresso.Meta;
using Agresso.Server.Foundation;
using Agresso.Types;

using Agresso.Interface.CoreServices;
using Agresso.Interface.HRMS.Payroll;

using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

internal sealed class PayScaleHeaderRelations : MasterFileImporter<IPayScale, PayScaleHeaderEntity>
{
    #region Fields
    readonly Lazy<ISystemParameter> _systemParameter = ObjectFactory.CreateInstanceLazy<ISystemParameter>();
    #endregion

    #region Constructor

    public PayScaleHeaderRelations(CalvarenServiceContext context)
        : base(context)
    {
    }

    #endregion

    #region Accesses

    /// <summary>
    /// A new parser is built on every call, sharing this importer's service context and data
    /// carrier.
    /// </summary>
    WageRuleAlternativeParser WageRuleAlternativeParser()
    {
        var parser = new WageRuleAlternativeParser(GetServiceContext(), GetDataCarrier());

        return parser;
    }

    ISystemParameter SystemParameter()
    {
        return _systemParameter.Value;
    }
    #endregion

    #region protected overrides

    /// <summary>
    /// Passes both the incoming master file and the header row mapped from it, so related master
    /// file handling happens per header.
    /// </summary>
    override protected internal void CallCustomRelationServices(IMasterFile entity, PayScaleHeaderEntity payScale)
    {
        WageRuleAlternativeParser().SetRelations(entity, payScale);
    }
    #endregion

    override protected internal EntityQuery GetSelectQuery()
    {
        var payScaleQuery = new EntityQuery(typeof(PayScaleHeaderEntity));
        payScaleQuery.AddFilter("client", GetClient());
        // Uses In rather than equality, so the id filter can match more than one dimension
        // value.
        payScaleQuery.AddFilter("dim_value", BinOpType.In, GetIdFilter());

        return payScaleQuery;
    }

    /// <summary>
    /// Matches one incoming master file against the carrier by exact client and dim_value, using
    /// the incoming entity's Id as the dimension value.
    /// </summary>
    override protected internal TempTableQuery GetFilterQuery(IMasterFile entity)
    {
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.EqualTo, GetClient())
            .And()
            .AppendExpression("dim_value", TempTableOperator.EqualTo, entity.Id);
    }

    /// <summary>
    /// When either system parameter is missing, this returns false without calling the base
    /// PostSave. Because the || short-circuits, DEF_PERIOD_TO is not read once the DEF_PERIOD_FROM
    /// lookup fails.
    /// </summary>
    override protected internal bool PostSave(bool saveSucceeded)
    {
        if (!GetServiceContext().HasErrors() && saveSucceeded)
        {
            string defPeriodFrom;
            string defPeriodTo;

            // Both parameters are looked up for AppContext.Request.Client rather than through
            // GetClient().
            if (!SystemParameter().Get(Constants.SysParameter.DEF_PERIOD_FROM, AppContext.Request.Client, out defPeriodFrom) ||
                !SystemParameter().Get(Constants.SysParameter.DEF_PERIOD_TO, AppContext.Request.Client, out defPeriodTo))
            {
                GetServiceContext().AddError("Could not set periods in agldimvalue since the system parameters DEF_PERIOD_FROM and DEF_PERIOD_TO are not defined");
                return false;
            }

            // One UPDATE runs per pay scale header in the carrier. Every row gets the same two
            // period values, while client and dim_value come from each entity.
            foreach (var payScale in GetDataCarrier().GetEntities<PayScaleHeaderEntity>())
            {
                var sql = (Sql)"  UPDATE agldimvalue SET";
                sql.Append("        period_from = @period_from");
                sql.Comma();
                sql.Append("        period_to = @period_to");
                sql.Append(" WHERE");
                // Only agldimvalue rows with attribute_id C20 are updated, so other attributes
                // that share the same dim_value keep their periods.
                sql.Append("        attribute_id = 'C20' AND ");
                sql.Append("        client = @client AND ");
                sql.Append("        dim_value = @dim_value");

                sql["period_from"] = defPeriodFrom;
                sql["period_to"] = defPeriodTo;
                sql["client"] = payScale.Client;
                sql["dim_value"] = payScale.DimValue;

                DatabaseContext.Current.Execute(sql);
            }
        }

        // Also reached when the save failed or errors exist. The base post-save logic is skipped
        // only when a parameter is missing.
        return base.PostSave(saveSucceeded);
    }

    protected override internal void MapToEntity(IMasterFile entity, PayScaleHeaderEntity entityToMapTo)
    {
        base.MapToEntity(entity, entityToMapTo);

        // dim_value is set and validated after the base mapping and before the remaining fields
        // are mapped from the master file.
        SetAndValidateIfValueIsDifferent(entityToMapTo, entity, "DimValue", "dim_value");

        MapEntityFromMasterFile(entityToMapTo, entity);
    }

}
