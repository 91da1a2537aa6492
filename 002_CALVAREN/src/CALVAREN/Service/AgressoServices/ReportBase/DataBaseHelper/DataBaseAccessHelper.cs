/*
 * Static read helpers that run direct SQL through the current database context. They cover a count
 * check for an order id in a named table, articles flagged amount_set, summed delivered quantities
 * for open purchase-order lines, and whether the over-delivery stop parameter is active. A further
 * helper reads keep_orderid from a report-parameter carrier. Client values are embedded as
 * literals after EscapeLiteral doubles their quotes.
 */
namespace CALVAREN.Service.AgressoServices.ReportBase.DataBaseHelper
{
    using System;
    using Agresso.Foundation;
    using Agresso.Meta;

    /// <summary>
    /// Database Access helper class
    /// </summary>
    internal static class DataBaseAccessHelper
    {
        /// <summary>
        /// Exists the order identifier.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="client">The client.</param>
        internal static bool ExistsOrderId(long orderId, string databaseName, string client)
        {
            // Receives COUNT(*) from ReadValue; any count above zero means the order id exists for
            // that client.
            var returnValue = 0;

            // The table name is inserted as given; the order id is written as a quoted literal.
            var sqlCommand = string.Format("SELECT COUNT(*) from {0} WHERE order_id = '{1}' AND client = '{2}'",
                databaseName,
                orderId, EscapeLiteral(client));
            DatabaseContext.Current.ReadValue(new Sql(sqlCommand), ref returnValue);
            return returnValue > 0;
        }

        internal static DataCarrier GetProductWithAmountSet(string client)
        {
            var sqlCommand = new DataCarrier();
            // Fills the carrier's "algarticle" table with the article column of every article of
            // the client whose amount_set is 1.
            var sqlQuery = "SELECT article from algarticle WHERE client = '" +  EscapeLiteral(client) + "' and amount_set = 1";
            DatabaseContext.Current.Read(sqlQuery, sqlCommand, "algarticle");
            return sqlCommand;
        }

        internal static IDataCarrier GetDeliveryPurchaseOrderQuantityReceive(string client)
        {

            var sqlCommand = new DataCarrier();
            // The left join keeps order lines that have no deliveries, so their summed vow_val is
            // null. Only lines with status N or O are read, and grouping gives one row per order
            // line with its rev_val and total delivered quantity.
            var sqlQuery =
                "select det.order_id, det.rev_val, det.line_no, sum(delivery.vow_val) vow_val from " +
                " apodetail det left join algdelivery delivery on det.order_id = delivery.order_id and det.line_no = delivery.line_no "
                + "and det.client = delivery.client " +
                " where det.client = '" +  EscapeLiteral(client) + "' and (det.status = 'N' or det.status = 'O')" + "group by det.order_id, det.rev_val, det.line_no";
            DatabaseContext.Current.Read(sqlQuery, sqlCommand, "algdelivery");
            return sqlCommand;
        }

        internal static DataCarrier GetPOStopOverParameter(string client)
        {

            var sqlCommand = new DataCarrier();
            // Returns one row whose active column counts enabled PO_STOP_OVER_DELIVERY rows with
            // value 1 for the client.
            var sqlQuery =
                "select count(*) active from aagparameter where name = 'PO_STOP_OVER_DELIVERY' and value = 1 and on_flag = 1 and client = '" + EscapeLiteral(client) + "'";
            DatabaseContext.Current.Read(sqlQuery, sqlCommand, "aagparameter");
            return sqlCommand;
        }

        internal static bool GetKeepOrderId(DataCarrier calvarenDataCarrier)
        {
            // Expects a "repparamdata" table with at least one row whose keep_orderid holds a
            // bool; the cast throws if the value is of another type.
            var returnValue = (bool)calvarenDataCarrier.GetRows("repparamdata")[0]["keep_orderid"];
            return returnValue;
        }

        private static string EscapeLiteral(string value)
        {
            // Null is returned as null; otherwise each single quote is doubled, so a'b becomes
            // a''b.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
