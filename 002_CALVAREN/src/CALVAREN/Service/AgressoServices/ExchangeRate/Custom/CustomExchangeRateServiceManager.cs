/*
 * Fills in derived fields on acrexchrates rows through two defaulting handlers. When currency is
 * set, its cur_unit is read from acrcurrcodes for the row's client and stored on the row. When
 * reg_rate is set, exch_rate is computed from that stored unit, so it depends on the unit having
 * been defaulted first.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Server.Foundation;
using Agresso.Types;
using Agresso.Interface.AccountingStructure.Currency;

namespace CALVAREN.Service.AgressoServices.ExchangeRate.Custom
{
    internal sealed class CustomExchangeRateServiceManager : EntityManagerBase<ExchangeRateEntity>
    {
        protected override void RegisterDefaultingHandler(IDefaultingHandlerDispatch defaultDispatch)
        {
            base.RegisterDefaultingHandler(defaultDispatch);

            defaultDispatch.Add("acrexchrates", "currency", this.DefaultCurrencyUnit);
            defaultDispatch.Add("acrexchrates", "reg_rate", DefaultExchangeRate);
        }

        private void DefaultCurrencyUnit(ClientContext client, string validatedField, IRow row)
        {
            ExchangeRateEntity bo = new ExchangeRateEntity(row);
            // An empty currency leaves CurUnit untouched and skips the query.
            if (!ValueUtil.IsObjectEmpty(bo.Currency))
            {
                bo.CurUnit = GetCurrencyUnit(client.Client, bo.Currency);
            }
        }

        public int GetCurrencyUnit(string client, string currencyCode)
        {
            Sql sql;
            int curUnit = 0;
            // Both values are embedded as SQL string literals, with their quotes doubled by
            // EscapeLiteral; curUnit starts at 0, which is what comes back if ReadValue leaves it
            // unchanged.
            sql = new Sql("select cur_unit from acrcurrcodes where client = '" + EscapeLiteral(client) + "' and currency = '" + EscapeLiteral(currencyCode) + "'");
            DatabaseContext.Current.ReadValue(sql, ref curUnit);
            return curUnit;
        }

        private static string EscapeLiteral(string value)
        {
            // Example: a'b becomes a''b; null stays null, and concatenating null gives an empty
            // literal.
            return value == null ? null : value.Replace("'", "''");
        }

        private static void DefaultExchangeRate(ClientContext client, string validatedField, IRow row)
        {
            ExchangeRateEntity bo = new ExchangeRateEntity(row);
            // Example: cur_unit 100 and reg_rate 1.5 give exch_rate 150.
            bo.ExchRate = bo.CurUnit * bo.RegRate;
        }

    }
}
