/*
 * Static SQL helpers for order processing that read through DatabaseContext.Current. They check
 * whether a caller-named table holds rows for an order, and load amount-set articles. They also
 * load open order lines with delivered totals and the PO_STOP_OVER_DELIVERY flag. Client strings
 * are quoted by doubling single quotes.
 */
using Agresso.Foundation;
using Agresso.Meta;
using System;
using System.Linq;

internal static class OrderQueries
{
    internal static bool ExistsForOrder(long intOrderId, string messageCbkey, string clientStr) {
        string sql;

        // The first placeholder is the table name taken from messageCbkey, and the order id is
        // written as a quoted literal.
        sql = string.Format("SELECT COUNT(*) from {0} WHERE order_id = '{1}' AND client = '{2}'", messageCbkey, intOrderId, EscapeSqlValue(clientStr));

        int numMessageCbkeys = 0;
        DatabaseContext.Current.ReadValue(new Sql(sql), ref numMessageCbkeys);

        return (numMessageCbkeys > 0);
    }

    #region Get Data

    internal static DataCarrier LoadArticles(string clientStr) {

        string sql;

        DataCarrier articles = new DataCarrier();

        // Only articles with amount_set = 1 are returned, each with just its article column.
        sql = "SELECT article from algarticle WHERE client = '" + EscapeSqlValue(clientStr) + "' and amount_set = 1";

        DatabaseContext.Current.Read(sql, articles, "algarticle");

        return articles;
    }


    internal static IDataCarrier LoadDeliveredOrderLines(string clientStr) {

         string sql;
         
         DataCarrier data = new DataCarrier();

        // The left join keeps order lines with no deliveries, whose vow_val sum is NULL, and
        // grouping gives one delivered total per order line with status N or O.
        sql = "select det.order_id, det.rev_val, det.line_no, sum(delivery.vow_val) vow_val " +
                        "from  apodetail det left join algdelivery delivery on det.order_id = delivery.order_id " +
                        "and det.line_no = delivery.line_no and det.client = delivery.client  " +
                        "where det.client = '" + EscapeSqlValue(clientStr) + "' and (det.status = 'N' or det.status = 'O')" +
                        "group by det.order_id, det.rev_val, det.line_no";

        DatabaseContext.Current.Read(sql, data, "algdelivery");

        return data;
    }

    internal static DataCarrier GetParameter(string clientStr) {

        string sql;

        DataCarrier parameter = new DataCarrier();

        // COUNT always yields one row, so "active" is 0 when the parameter is off or absent and
        // above 0 when it is on.
        sql = "select count(*) active from aagparameter " +
               "where name = 'PO_STOP_OVER_DELIVERY' and value = 1 and on_flag = 1 and client = '" + EscapeSqlValue(clientStr) + "'";

        DatabaseContext.Current.Read(sql, parameter, "aagparameter");

        return parameter;
    }

    /// <summary>
    /// Reads keep_orderid from the first repparamdata row; fails if that table has no rows or the
    /// value is not a Boolean.
    /// </summary>
    internal static bool GetKeepOrderIdFlag(DataCarrier data) {

        return (Boolean)data.GetRows("repparamdata")[0]["keep_orderid"];
    }

    #endregion

    /// <summary>
    /// Doubles single quotes so the value can be embedded in a quoted SQL literal; null stays null.
    /// </summary>
    private static string EscapeSqlValue(string value) {
        return value?.Replace("'", "''");
    }
}
