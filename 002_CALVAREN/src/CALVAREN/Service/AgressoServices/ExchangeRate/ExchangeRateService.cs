using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.AccountingStructure.Currency;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.ExchangeRate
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
    * |        |   |- BeforeSave()  - from base class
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
    * |   |- SelectEntities<ICustomExchangeRateService, ExchangeRateEntity>()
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
    internal sealed class ExchangeRateService : BaseMasterFileService<ICustomExchangeRateService, ExchangeRateEntity>
    {
        internal ExchangeRateService(CalvarenServiceContext ctx) : base(ctx) { }

        #region Agresso Definition
        /// <summary>
        /// Set in BeforeStartParsing from the exchange-rate client; queries and mappings rely on it
        /// being filled first.
        /// </summary>
        private string _client;
        protected override bool HasAutoNumbering => false;

        protected internal override bool BeforeStartParsing()
        {
            _client = Ctx.AlternativeClients.ExchRateClient;

            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            // The lookup keys only on client, cur_type and currency, while deletes also key on
            // date_from, so a lookup can match several dated rows.
            EntityQuery selectQuery = new EntityQuery(typeof(ExchangeRateEntity))
                .AddFilter("client", _client)
                .AddFilter("cur_type", BinOpType.EqualTo, GetIdFilter("CurType"))
                .AddFilter("currency", BinOpType.EqualTo, GetIdFilter("Currency"));
            return selectQuery;
        }
        #endregion

        #region Subscriber Definition

        /// <summary>
        /// A rate is identified for deletion by client, rate type (the master file Id), currency
        /// and start date together.
        /// </summary>
        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            TempTableQuery filterQuery = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, _client).And()
                .AppendExpression("cur_type", TempTableOperator.Equal, masterFile.Id).And()
                .AppendExpression("currency", TempTableOperator.Equal, masterFile.GetFieldValue<string>("Currency")).And()
				.AppendExpression("date_from", TempTableOperator.Equal, masterFile.GetFieldValue<DateTime>("DateFrom"));
            return filterQuery;
        }

        protected internal override IRow GetRow(IMasterFile masterFile)
        {
            return RetrieveEntity(masterFile);
        }

        protected internal override void MapToEntity(IMasterFile masterFile, ExchangeRateEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            entity.Client = _client;

            // A new row gets its full key and is left open-ended with DateTo at TDate.Max;
            // BeforeSave later closes it if a newer rate starts.
            if (RowAdded)
			{
				entity.CurType = masterFile.Id;
				entity.DateFrom = masterFile.GetFieldValue<DateTime>("DateFrom");
				entity.DateTo = TDate.Max;
				//MAP START method = "Currency"
				SetAndValidateIfValueIsDifferent(entity, masterFile, "Currency", "currency");
				//MAP END
				//MAP START method = "RegRate"
				SetAndValidateIfValueIsDifferent(entity, masterFile, "RegRate", "reg_rate");
				//MAP END
				entity.RateExp = masterFile.GetFieldValue<int>("RateExp");
				
            }
            else
            {
            	// For an existing row only the rate may change. The check looks for a stored rate
            	// of the same type and currency starting after DateFrom.
            	double registratedRate = masterFile.GetFieldValue<double>("RegRate");
				// This query filters on _client, the client the row is saved under.
				TempTableQuery newExchangeRateCheckQuery = new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, _client).And()
					.AppendExpression("cur_type", TempTableOperator.Equal, masterFile.Id).And()
					.AppendExpression("currency", TempTableOperator.Equal, masterFile.GetFieldValue<string>("Currency")).And()
					.AppendExpression("date_from", TempTableOperator.GreaterThan, masterFile.GetFieldValue<DateTime>("DateFrom"));

            	if (CalvarenDataCarrier.SelectOne<ExchangeRateEntity>(newExchangeRateCheckQuery, false) != null)
                {
                    // When such a rate exists and the incoming value differs, an error is raised
                    // and the row is left unchanged instead of rewriting history.
                    if (!entity.RegRate.Equals(registratedRate))
                    { 
	                    Ctx.AddError("CurrencyType: \"" + entity.CurType + "\". Currency \"" + entity.Currency + "\". DateFrom \"" + entity.DateFrom.ToShortDateString() + "\"" + 
		                    ".Cannot update an old exchange rate");
                    	return;
                    }
                }

				//MAP START method = "RegRate"
				SetAndValidateIfValueIsDifferent(entity, masterFile, "RegRate", "reg_rate");
				//MAP END
			}

        }

        protected internal override bool BeforeSave()
        {
            if (base.BeforeSave())
            {
                // Within each type/currency group, every older rate that still runs to or past a
                // newer rate's end is cut to end the day before the newer rate starts. Example:
                // rates from 1 Jan and 1 Mar, both open to TDate.Max, leave the January rate
                // ending 28 Feb.
                foreach (var rateGroup in CalvarenDataCarrier.GetEntities<ExchangeRateEntity>().GroupBy(groupedRate => new { groupedRate.CurType, groupedRate.Currency }))
                {
                    foreach (ExchangeRateEntity missingToDateRate in rateGroup.OrderByDescending(orderedRate => orderedRate.DateFrom))
                    {
                        foreach (var rate in rateGroup.Where(olderRate => olderRate.DateFrom < missingToDateRate.DateFrom && olderRate.DateTo >= missingToDateRate.DateTo))
                        {
                            rate.DateTo = missingToDateRate.DateFrom.AddDays(-1);
                        }
                    }
                }
				
            	// Returns false only when the base check fails; in that case no end dates are
            	// changed.
            	return true;
            }
            return false;
        }
        #endregion
    }
}
