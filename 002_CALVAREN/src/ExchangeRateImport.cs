/*
 * Imports exchange rates into the alternative exchange-rate client, which BeforeStartParsing must
 * read before any query or mapping uses it. Rows are matched on client, currency type (the master
 * file Id), currency and exact start date. MapToEntity fills every key field when
 * SuppressSetModified is set; otherwise it changes only the regular rate, and refuses to do so
 * when a later-dated rate exists. BeforeSave then trims end dates so that rates of one type and
 * currency do not overlap.
 */
using System;
using System.Linq;

using Agresso.Foundation;
using Agresso.Interface.AccountingStructure.Currency;
using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Common.Extensions;
using CALVAREN.Service.AgressoServices.ExchangeRate.Custom;

/// <summary>
/// Creates exchange rates and changes the regular rate of existing ones.
/// </summary>
internal sealed class ExchangeRateImport : MasterFileImporter<ICustomExchangeRateService, ExchangeRateEntity>
{
    /// <summary>
    /// Null until BeforeStartParsing runs.
    /// </summary>
    private string ExchangeRateClient;

    #region properties
    /// <summary>
    /// This import is not enabled by default
    /// </summary>
    protected override bool IsEnabledByDefault
    {
        get
        {
            return false;
        }
    }
    #endregion properties

    protected internal override bool BeforeStartParsing()
    {
        // Stored before the base call so every later query and mapping sees the same client.
        ExchangeRateClient = GetServiceContext().AlternativeClients.ExchRateClient;

        return base.BeforeStartParsing();
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        var entityQuery = new EntityQuery(typeof(ExchangeRateEntity));

        entityQuery.AddFilter("client", ExchangeRateClient);
        entityQuery.AddFilter("cur_type", BinOpType.Equal, GetIdFilter("CurType"));
        entityQuery.AddFilter("currency", BinOpType.Equal, GetIdFilter("Currency"));

        return entityQuery;
    }

    protected internal override TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
        // Because start dates must match exactly, an input with a new start date finds no row
        // here.
        var filterQuery = new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equals, ExchangeRateClient)
            .And()
            .AppendExpression("cur_type", TempTableOperator.Equals, masterFile.Id)
            .And()
            .AppendExpression("currency", TempTableOperator.Equals, masterFile.GetFieldValue<string>("Currency"))
            .And()
            .AppendExpression("date_from", TempTableOperator.Equals, masterFile.GetFieldValue<DateTime>("DateFrom"));

        return filterQuery;
    }

    protected internal override IRow GetRow(CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
        return RetrieveEntity(masterFile);
    }

    protected internal override void MapToEntity(CALVAREN.Definition.Structures.IMasterFile masterFile, ExchangeRateEntity entity)
    {
        // The base mapping runs first, so the client assigned below overrides anything it set.
        base.MapToEntity(masterFile, entity);

        // Entity definition fields.
        entity.Client = ExchangeRateClient;

        if (SuppressSetModified)
        {
            entity.CurType = masterFile.Id;
            entity.DateFrom = masterFile.GetFieldValue<DateTime>("DateFrom");
            // The open end date is cut back in BeforeSave once a later rate of the same type and
            // currency exists.
            entity.DateTo = TDate.Max;

            SetAndValidateIfValueIsDifferent(entity, masterFile, "Currency", "currency");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "RegRate", "reg_rate");

            entity.RateExp = masterFile.GetFieldValue<int>("RateExp");
        }
        else
        {
            var originalRegRate = masterFile.GetFieldValue<double>("RegRate");

            var query = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, ExchangeRateClient)
                .And()
                .AppendExpression("cur_type", TempTableOperator.Equals, masterFile.Id)
                .And()
                .AppendExpression("currency", TempTableOperator.Equals, masterFile.GetFieldValue<string>("Currency"))
                .And()
                .AppendExpression("date_from", TempTableOperator.GreaterThan, masterFile.GetFieldValue<DateTime>("DateFrom"));

            // Any existing rate from a later start date blocks a change of the regular rate, but an
            // unchanged rate still passes.
            var checkEntity = GetEntitySearch().SelectOne<ExchangeRateEntity>(query, false);

            if (checkEntity != null)
            {
                if (!entity.RegRate.Equals(originalRegRate))
                {
                    // IT IS NOT ALLOWED TO CHANGE RATES IN THE PAST!
                    GetServiceContext().AddError($"CurrencyType: \"{entity.CurType}\". Currency \"{entity.Currency}\". DateFrom \"{entity.DateFrom.ToShortDateString()}\"." +
                        $"Cannot update an old exchange rate");
                    // Returning here leaves the stored rate unchanged for this input.
                    return;
                }
            }

            SetAndValidateIfValueIsDifferent(entity, masterFile, "RegRate", "reg_rate");
        }
    }

    protected internal override bool BeforeSave()
    {
        if (base.BeforeSave())
        {
            var entities = GetEntitySearch().GetEntities<ExchangeRateEntity>();

            var groupedExchRates = entities.GroupBy
                (
                    exchRate => new
                    {
                        exchRate.CurType,
                        exchRate.Currency
                    }
                );

            foreach (var currencyGroup in groupedExchRates)
            {
                // Rates are visited latest first, so each later rate trims earlier ones before
                // those earlier ones are processed.
                var sortedRates = currencyGroup.OrderByDescending(rate => rate.DateFrom);

                foreach (var firstEntity in sortedRates)
                {
                    // The query is deferred and re-evaluated for each outer entity, so it sees end
                    // dates already changed. Only earlier rates ending on or after this rate's end
                    // are trimmed. For example, rates starting on day 10 and day 20, both
                    // open-ended: visiting day 20 sets the day 10 rate's end to day 19. Visiting
                    // day 10 then finds nothing earlier.
                    var overlappingFutureEntities = from nested in currencyGroup
                                                    where nested.DateFrom < firstEntity.DateFrom && nested.DateTo >= firstEntity.DateTo
                                                    select nested;

                    foreach (var overlappingFutureEntity in overlappingFutureEntities)
                    {
                        overlappingFutureEntity.DateTo = firstEntity.DateFrom.AddDays(-1);
                    }
                }
            }

            // True is returned whether or not any end dates were changed. A failed base check
            // skips the trimming.
            return true;
        }

        return false;
    }
}
